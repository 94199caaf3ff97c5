/*
 * Runs a form for editing the contacts of the one account held in the form info. initialise
 * attaches the GUI and account-cache handlers. The contact-cache handlers are attached in load,
 * and only after load has confirmed that an account is present. Closing the form detaches all of
 * them. Adding and editing both go through one handler that finds or creates a Contact, validates
 * the email and saves it. OK turns the selected emails into Contact objects, creating any that are
 * missing, and passes them to the static contactsSelected event before the form closes.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;
using Utilities;
namespace BelnoZo.Presentation
{
    public class EditYourContactsController : BaseController<IEditYourContacts, EditYourContactsFormInfo>
    {
        #region Events 

        /// <summary>
        /// Because the event is static, OK on any instance raises it, and it reaches every
        /// subscriber with the form's account and the resolved contacts.
        /// </summary>
        public static event genericEventHandler<Account, List<Contact>> contactsSelected;

        #endregion Events 

        #region Constructors 
        
        public EditYourContactsController(IEditYourContacts pGuiInterface) : base(pGuiInterface)
        {
        }

        public EditYourContactsController(IEditYourContacts pGuiInterface, EditYourContactsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
           
        }

        #endregion Constructors 
        #region Methods 

       /// <summary>
       /// Account events are attached here so that deleting or logging off the account can close
       /// the form at any time. Contact events wait for load, which can close the form before any
       /// are attached.
       /// </summary>
       protected override void initialise()
       {
           _GuiInterface.addClicked += new addContactClicked(_GuiInterface_addClicked);
           _GuiInterface.removeSelectedContactsClicked += new removeContactClicked(_GuiInterface_removeSelectedContactsClicked);
           _GuiInterface.okClicked += new ClickEventHandler(btnOk_Clicked);
           _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Clicked);
           _GuiInterface.importClicked += new ClickEventHandler(btnImport_Clicked);
           _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
           _GuiInterface.updateClicked += new genericEventHandler<string, string, string>(_GuiInterface_updateClicked);
           _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
          
           AccountFactory.ObjectsUpdated +=new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
           AccountFactory.ObjectsDeleted += new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
           AccountFactory.AllObjectsDeleted += new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
      }

       /// <summary>
       /// Detaches every handler attached in initialise and load, including the contact ones, so
       /// that the factories and the GUI stop calling into this controller after close.
       /// </summary>
       private void _GuiInterface_closed(IForm sender)
       {
           this.AccountFactory.ObjectsUpdated -= new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
           this.AccountFactory.ObjectsDeleted -= new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
           this.AccountFactory.AllObjectsDeleted -= new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
           this.ContactFactory.ObjectsUpdated -= new Factory<Contact>.ObjectsUpdatedEventHandler(ContactFactory_ObjectsUpdated);
           this.ContactFactory.ObjectsDeleted -= new Factory<Contact>.ObjectsDeletedEventHandler(ContactFactory_ObjectsDeleted);
           this.ContactFactory.AllObjectsDeleted -= new Factory<Contact>.AllObjectsDeletedEventHandler(ContactFactory_AllObjectsDeleted);
           _GuiInterface.addClicked -= new addContactClicked(_GuiInterface_addClicked);
           _GuiInterface.removeSelectedContactsClicked -= new removeContactClicked(_GuiInterface_removeSelectedContactsClicked);
           _GuiInterface.okClicked -= new ClickEventHandler(btnOk_Clicked);
           _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Clicked);
           _GuiInterface.importClicked -= new ClickEventHandler(btnImport_Clicked);
           _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
           _GuiInterface.updateClicked -= new genericEventHandler<string, string, string>(_GuiInterface_updateClicked);
           _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
       }

       private void _GuiInterface_load()
        {
            // Without an account there is nothing to list, so the form closes before any contact
            // subscription is made.
            if (_FormInfo.Account == null)
            {
                this._GuiInterface.Close();
                return;
            }
            ContactFactory.ObjectsUpdated +=new Factory<Contact>.ObjectsUpdatedEventHandler(ContactFactory_ObjectsUpdated);
            ContactFactory.ObjectsDeleted += new Factory<Contact>.ObjectsDeletedEventHandler(ContactFactory_ObjectsDeleted);
            ContactFactory.AllObjectsDeleted += new Factory<Contact>.AllObjectsDeletedEventHandler(ContactFactory_AllObjectsDeleted);
            _GuiInterface.SetMessage(GUIMessageCode.LoadingEditYourContacts);
            _GuiInterface.SetAccountEmailAddress(_FormInfo.Account.Email);
            // The list is filled once here, one row per contact keyed by email. Later changes
            // arrive through the ContactFactory handlers below.
            List<Contact> arrContacts = ContactFactory.getByAccount(_FormInfo.Account);

            for (int i = 0; i < arrContacts.Count; i++)
            {
                _GuiInterface.AddContact(arrContacts[i].Email, arrContacts[i].Name);
            }
            _GuiInterface.ClearMessage();
        }

        private void AccountFactory_AllObjectsDeleted()
        {
            this._GuiInterface.Close();
        }

        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            // Compares each deleted account with the form's account using Equals and closes on a
            // match.
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if(arrObjects[i].Equals(this._FormInfo.Account))
                this._GuiInterface.Close();
            }
        }

        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                // Closes the form when its own account is updated to any logon status other than
                // Online.
                if (arrObjects[i].Equals(this._FormInfo.Account) && arrObjects[i].LogonStatus != LogonStatus.Online)
                {
                    this._GuiInterface.Close();
                }
            }
        }

        void ContactFactory_AllObjectsDeleted()
        {
            this._GuiInterface.ClearContacts();
        }

        /// <summary>
        /// Rows are keyed by email, so each deleted contact's row is removed by its email.
        /// </summary>
        void ContactFactory_ObjectsDeleted(List<Contact> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                _GuiInterface.RemoveContact(arrObjects[i].Email);
            }
        }

        void ContactFactory_ObjectsUpdated(List<Contact> arrObjects)
        {
            // Removing before adding makes an update replace the existing row rather than
            // duplicate it. For example, a contact renamed to "Bob" loses its old row and gets one
            // showing "Bob".
            for (int i = 0; i < arrObjects.Count; i++)
            {
                _GuiInterface.RemoveContact(arrObjects[i].Email);
                _GuiInterface.AddContact(arrObjects[i].Email, arrObjects[i].Name);
            }
        }

        /// <summary>
        /// Emails with no contact for this account are skipped. Each match is deleted from the
        /// factory, and its row is removed directly.
        /// </summary>
        private void _GuiInterface_removeSelectedContactsClicked(List<string> pEmailList)
        {
            for (int i = 0; i < pEmailList.Count; i++)
            {
                Contact objContact = this.ContactFactory.getByEmailAndAccount(pEmailList[i], this._FormInfo.Account);
                if (objContact != null)
                {
                    this.ContactFactory.Delete(objContact);
                    this._GuiInterface.RemoveContact(objContact.Email);
                }
            }
        }

        private void _GuiInterface_addClicked(string pName, string pEmail)
        {
            // Add is treated as an update whose old and new emails are the same. An existing
            // contact with that email is overwritten rather than duplicated. The parameter order
            // differs: name and email come in, and old email, new email and name go out.
            this._GuiInterface_updateClicked(pEmail, pEmail, pName);
        }

        private void _GuiInterface_updateClicked(string pOldEmail, string pNewEmail, string pName)
        {
            // Looks up the contact under the old email and creates a new one when none exists. The
            // edit boxes then show either an edited contact or a newly added one.
            Contact objContact = this.ContactFactory.getByEmailAndAccount(pOldEmail, this._FormInfo.Account);
            if (objContact == null)
            {
                objContact = this.ContactFactory.Create();
            }
            objContact.AccountID = this._FormInfo.Account.ID;
            /*We must validate the email address here because we cannot rely on the GUI to know the validity
             of the email address*/
            if (EmailValidator.Validate(pNewEmail))
            {
                // Editing "a@x" to "b@x" finds a@x, sets its Email to b@x, removes the a@x row and
                // saves. When validation fails, nothing is saved and the edit boxes keep their
                // text.
                objContact.Email = pNewEmail;
                objContact.Name = pName;
                // This method removes the old row but never calls AddContact itself.
                _GuiInterface.RemoveContact(pOldEmail);
                ContactFactory.Update(objContact);
                // Clears the edit boxes only after a successful save.
                _GuiInterface.SetEditEmailAddress("");
                _GuiInterface.SetEditName("");
            }
            else
            {
                this._GuiInterface.SetMessage(Utilities.ErrorReporting.LogCode.InvalidContactEmail, GUIKnightRiderType.Up);
            }
        }

        
        private void btnImport_Clicked()
        {
            // Opens the import form for the same account.
            Show(new ImportContactsFormInfo(this._FormInfo.Account));
        }

        private void btnOk_Clicked()
        {
            // When a selection is required and none is made, the form stays open with an error
            // message.
            if (_GuiInterface.GetSelectedContacts().Count == 0 && this._FormInfo.MustSelectContacts)
            {
                this._GuiInterface.SetMessage(Utilities.ErrorReporting.LogCode.MustSelectContact, GUIKnightRiderType.Up);
                return;
            }
            // With no subscribers or an empty selection, no contacts are resolved or created, and
            // the form still closes.
            if (contactsSelected != null)
            {
                List<string> arrContacts = this._GuiInterface.GetSelectedContacts();
                if (arrContacts.Count > 0)
                {
                    List<Contact> arrContactObjects = new List<Contact>();
                    for (int i = 0; i < arrContacts.Count; i++)
                    {
                        Contact objContact = ContactFactory.getByEmailAndAccount(arrContacts[i], this._FormInfo.Account);
                        if (objContact != null)
                        {
                            arrContactObjects.Add(objContact);
                        }
                        else
                        {
                            // A selected email with no existing contact becomes a new contact that
                            // has only AccountID and Email set. It is saved so that subscribers
                            // receive a stored object.
                            objContact = ContactFactory.Create();
                            objContact.AccountID = this._FormInfo.Account.ID;
                            objContact.Email = arrContacts[i];
                            ContactFactory.Update(objContact);
                            arrContactObjects.Add(objContact);
                        }
                    }
                    contactsSelected(_FormInfo.Account, arrContactObjects);
                }
            }

            this._GuiInterface.Close();
        }
        
        private void btnCancel_Clicked()
        {
            this._GuiInterface.Close();
        }

     
        #endregion Methods 
    }
}
