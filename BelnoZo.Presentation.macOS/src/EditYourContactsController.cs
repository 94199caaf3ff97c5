/*
 * Backs the contact-editing window. A contacts array, a selection index set, name and email edit
 * fields and add/remove enable flags are exposed as key-value-observable properties for the nib's
 * bindings. Button actions raise events to a presenter, which pushes changes back through
 * AddContact, RemoveContact, ClearContacts and the Set methods. Every change to the contact list
 * goes through the Contacts setter, which stores its own mutable copy and disposes the old array,
 * so callers may dispose what they passed in. Selecting a single row, while the KnightRider status
 * is not Off, copies that contact into the edit fields, and any selection enables Remove.
 */
using Foundation;
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;

using BelnoZo.Presentation.Interfaces;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    [Register("EditYourContactsController")]
    public class EditYourContactsController : BaseWindowController, IEditYourContacts
    {

        #region Constructors

        /// <summary>
        /// Initialised to empty values so bound getters have something to return before anything is
        /// set.
        /// </summary>
        private NSString _strAccount = new NSString();
        private NSString _strEmail = new NSString();
        private NSString _strName = new NSString();
        /// <summary>
        /// Rows are EditYourContactsContactViewModel objects; the selection index set holds row
        /// positions in this array.
        /// </summary>
        private NSMutableArray _arrContacts = new NSMutableArray();
        private NSMutableIndexSet _arrSelectedContacts = new NSMutableIndexSet();
        private bool _blnEnableRemove;
        private bool _blnEnableAdd;

        // Called when created from unmanaged code
        public EditYourContactsController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public EditYourContactsController(NSCoder coder)
            : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public EditYourContactsController()
            : base("EditYourContacts")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        [Action("btnAddClicked:")]
        private void AddClicked(NSObject sender)
        {
            // Passes the current edit-field name and email; the handler decides what to do with
            // them.
            if (this.addClicked != null)
                this.addClicked(this.Name, this.Email);
        }

        [Action("btnCancelClicked:")]
        private void CancelClicked(NSObject sender)
        {
            if (this.cancelClicked != null)
                this.cancelClicked();
        }

        [Action("btnImportClicked:")]
        private void ImportClicked(NSObject sender)
        {
            if (this.importClicked != null)
                this.importClicked();
        }

        [Action("btnOKClicked:")]
        private void OkClicked(NSObject sender)
        {
            if (this.okClicked != null)
                this.okClicked();
        }

        [Action("btnRemoveClicked:")]
        private void RemoveClicked(NSObject sender)
        {
            if (this.removeSelectedContactsClicked != null)
            {
                // Works on a copy because the loop empties the set as it goes, and the bound
                // selection must stay intact.
                NSMutableIndexSet SelectedContacts = new NSMutableIndexSet((NSMutableIndexSet)this.SelectedContacts.MutableCopy());
                List<string> SelectedEmail = new List<string>();
                // Each pass takes the lowest index and removes it, so emails come out in row
                // order; for selection {1, 3} the list holds row 1's email, then row 3's. An empty
                // selection still sends an empty list.
                while (SelectedContacts.Count > 0)
                {
                    nuint nsuindex = nuint.Parse(SelectedContacts.FirstIndex.ToString());
                    EditYourContactsContactViewModel objViewModel = Contacts.GetItem<EditYourContactsContactViewModel>(nsuindex);
                    SelectedContacts.Remove(uint.Parse(nsuindex.ToString()));
                    SelectedEmail.Add(objViewModel.Email);
                }
                // No rows are removed here; the handler only receives the emails.
                this.removeSelectedContactsClicked(SelectedEmail);
                SelectedContacts.SafeDispose();
            }
        }
        #endregion

        public event removeContactClicked removeSelectedContactsClicked;
        public event addContactClicked addClicked;
        public event genericEventHandler<string, string, string> updateClicked;
        public event genericEventHandler<string> selectedEmailChanged;
        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler importClicked;

        public void AddContact(string pEmail, string pName)
        {
            // Works on a copy and assigns it back, so the Contacts setter sees a different
            // instance and sends its change notice; the setter copies again, which is why the
            // local copy can be disposed right after.
            NSMutableArray arrContacts = (NSMutableArray)this.Contacts.MutableCopy();
            EditYourContactsContactViewModel objContact = new EditYourContactsContactViewModel(new NSString(pEmail), new NSString(pName));
            arrContacts.Add(objContact);
            this.Contacts = arrContacts;
            arrContacts.Dispose();
        }

        public void RemoveContact(string pEmail)
        {
            NSMutableArray arrContacts = (NSMutableArray)this.Contacts.MutableCopy();
            // Scans from row 0 and removes only the first contact whose email equals pEmail; if
            // none matches, Contacts is not reassigned and no change notice is sent.
            for (nuint count = 0; count < arrContacts.Count; count++)
            {
                EditYourContactsContactViewModel objContact = arrContacts.GetItem<EditYourContactsContactViewModel>(count);
                NSString strEmail = new NSString(pEmail);
                if (objContact.Email.Equals(strEmail))
                {
                    arrContacts.RemoveObject((nint)count);
                    this.Contacts = arrContacts;
                    strEmail.Dispose();
                    break;
                }
                else
                {
                    strEmail.Dispose();
                }
            }
            arrContacts.Dispose();
        }

        public void ClearContacts()
        {
            // The setter stores a copy of this new empty array and disposes the previous one.
            this.Contacts = new NSMutableArray();
        }

        public void SetAccountEmailAddress(string pValue)
        {
            this.Account = new NSString(pValue);
        }

        public void SetEditEmailAddress(string pValue)
        {
            this.Email = new NSString(pValue);
        }

        public void SetEditName(string pValue)
        {
            this.Name = new NSString(pValue);
        }

        public List<string> GetSelectedContacts()
        {
            List<string> arrSelected = new List<string>();
            if (this.SelectedContacts.Count > 0)
            {
                // Walks the selected indexes in ascending order with IndexGreaterThan until it
                // returns NSRange.NotFound; an empty selection returns an empty list without
                // reading Contacts.
                nuint nsuindex = this.SelectedContacts.FirstIndex;
                NSString strEmail = new NSString();
                while (nsuindex != (nuint)NSRange.NotFound)
                {
                    arrSelected.Add(this.Contacts.GetItem<EditYourContactsContactViewModel>(nsuindex).Email);
                    nsuindex = this.SelectedContacts.IndexGreaterThan(nsuindex);
                }
                strEmail.Dispose();
            }
            return arrSelected;
        }

        #region Binding
        [Export("account")]
        public NSString Account
        {
            get
            {
                // Replaces a null field with an empty string so bindings never read null.
                if (this._strAccount == null)
                {
                    this._strAccount = new NSString();
                }
                return this._strAccount;
            }
            [Export("setAccount:")]
            set
            {
                // Skips an assignment of the same instance, which would otherwise dispose the
                // value being stored.
                if (value != this._strAccount)
                {
                    this.WillChangeValue("account");
                    if (this._strAccount != null)
                        this._strAccount.Dispose();
                    this._strAccount = value;
                    this.DidChangeValue("account");
                }
            }
        }

        [Export("email")]
        public NSString Email
        {
            get
            {
                if (this._strEmail == null)
                {
                    this._strEmail = new NSString();
                }
                return this._strEmail;
            }
            [Export("setEmail:")]
            set
            {
                if (value != this._strEmail)
                {
                    this.WillChangeValue("email");
                    if (this._strEmail != null)
                        this._strEmail.Dispose();
                    this._strEmail = value;
                    this.DidChangeValue("email");
                }
                // Runs on every assignment, even of the same instance: a null or empty email
                // disables Add, and any non-empty value enables it.
                if (String.IsNullOrEmpty(value))
                {
                    this.EnableAdd = false;
                }
                else
                {
                    bool contained = false;
                    for (nuint i = 0; i < this.Contacts.Count; i++)
                        if (this.Contacts.GetItem<EditYourContactsContactViewModel>(i).Email.Equals(value))
                        {
                            contained = true;
                            break;
                        }
                    if (contained)
                    {
                        this.EnableAdd = true;
                    }
                    else
                    {
                        this.EnableAdd = true;
                    }
                }
            }
        }

        [Export("name")]
        public NSString Name
        {
            get
            {
                if (this._strName == null)
                {
                    this._strName = new NSString();
                }
                return this._strName;
            }
            [Export("setName:")]
            set
            {
                if (value != this._strName)
                {
                    this.WillChangeValue("name");
                    if (this._strName != null)
                        this._strName.Dispose();
                    this._strName = value;
                    this.DidChangeValue("name");
                }
            }
        }

        [Export("contacts")]
        public NSMutableArray Contacts
        {
            get
            {
                return this._arrContacts;
            }
            [Export("setContacts:")]
            set
            {
                if (value != this._arrContacts)
                {
                    this.WillChangeValue("contacts");
                    if (this._arrContacts != null)
                        this._arrContacts.Dispose();
                    // Stores a mutable copy, so the caller keeps ownership of the array it passed;
                    // the old array is disposed first.
                    this._arrContacts = (NSMutableArray)value.MutableCopy();
                    this.DidChangeValue("contacts");
                }
            }
        }

        [Export("selectedcontacts")]
        public NSMutableIndexSet SelectedContacts
        {
            get
            {
                return this._arrSelectedContacts;
            }
            [Export("setSelectedcontacts:")]
            set
            {
                if (value != this._arrSelectedContacts)
                {
                    this.WillChangeValue("selectedcontacts");
                    if (this._arrSelectedContacts != null)
                        this._arrSelectedContacts.Dispose();
                    // Unlike Contacts, the index set is stored as given, so ownership passes to
                    // the controller and the old set is disposed.
                    this._arrSelectedContacts = value;
                    this.DidChangeValue("selectedcontacts");
                }

                // With exactly one row selected and the KnightRider status not Off, the row's
                // email and name are copied into new NSStrings; fresh copies matter because the
                // Email and Name setters dispose whatever they replace. Setting Email here also
                // recomputes EnableAdd.
                if (this._arrSelectedContacts.Count == 1 && this.KnightRider.Status != GUIKnightRiderType.Off)
                {  
                    nuint nsuindex = nuint.Parse(this._arrSelectedContacts.FirstIndex.ToString());
                    EditYourContactsContactViewModel objContact = this.Contacts.GetItem<EditYourContactsContactViewModel>(nsuindex);

                    this.Email = new NSString(objContact.Email.ToString());
                    this.Name = new NSString(objContact.Name.ToString());
                }
                // Remove is enabled whenever at least one row is selected.
                if (value.Count > 0)
                    this.EnableRemove = true;
                else
                    this.EnableRemove = false;
            }
        }

        [Export("enableremove")]
        public bool EnableRemove
        {
            get
            {
                return this._blnEnableRemove;
            }
            [Export("setEnableremove:")]
            set
            {
                // Notifies only on a real change, so repeated assignments cause no binding
                // updates.
                if (value != this._blnEnableRemove)
                {
                    this.WillChangeValue("enableremove");
                    this._blnEnableRemove = value;
                    this.DidChangeValue("enableremove");
                }

            }
        }

        [Export("enableadd")]
        public bool EnableAdd
        {
            get
            {
                return this._blnEnableAdd;
            }
            [Export("setEnableadd:")]
            set
            {
                if (value != this._blnEnableAdd)
                {
                    this.WillChangeValue("enableadd");
                    this._blnEnableAdd = value;
                    this.DidChangeValue("enableadd");
                }

            }
        }
        #endregion Binding

        #region Outlets (list all outlets of the window here)

        /// <summary>
        /// Array controller outlet from the nib; ReleaseDesignerOutlets disposes it.
        /// </summary>
        [Outlet]
        AppKit.NSArrayController ContactsArrayController { get; set; }

        #endregion

        #region IForm Methodes

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Uses the backing fields rather than the getters, so disposal does not create
                // fresh empty strings.
                this.SafeDispose(this._strAccount, this._strEmail, this._strName, this._arrContacts, this._arrSelectedContacts);

                this.ReleaseDesignerOutlets();
            }
            base.Dispose(disposing);
        }

        void ReleaseDesignerOutlets()
        {
            if (this.ContactsArrayController != null)
            {
                this.ContactsArrayController.Dispose();
                this.ContactsArrayController = null;
            }
        }

        //strongly typed window accessor
        public new EditYourContacts Window
        {
            // Throws if the nib's window is not an EditYourContacts.
            get { return (EditYourContacts)base.Window; }
        }
        #endregion
    }
}
