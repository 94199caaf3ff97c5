/*
 * Lets the user pick contact sources, imports contacts from them and stores the new ones for the
 * form's account. The stored address-book settings are loaded lazily. On import, each ticked
 * source is copied into a fresh dictionary, with Gmail and CSV completed from the form's fields.
 * That dictionary goes to GetContacts: an exception there becomes a message chosen by its text,
 * and a returned list goes to SaveEntries, after which the form closes. GetContacts, SaveEntries
 * and AddressBookSettings are virtual, so a subclass can replace the business calls.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business.AddressBook;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class ImportContactsController : BaseController<IImportContacts, BelnoZo.Presentation.FormInfo.ImportContactsFormInfo>
    {
        /// <summary>
        /// Cached result of AddressBook.getSettings(), keyed by source name. It is filled on the
        /// first read of AddressBookSettings, or set directly.
        /// </summary>
        private Dictionary<string, AddressBookSettings> _dicAddressbookSettings;

        public ImportContactsController(IImportContacts pGuiInterface) : base(pGuiInterface) { }

        public ImportContactsController(IImportContacts pGuiInterface, BelnoZo.Presentation.FormInfo.ImportContactsFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }


        /// <summary>
        /// Wires the three form events; _GuiInterface_closed detaches all of them, itself included.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(GuiInterface_cancelClicked);
            _GuiInterface.importClicked += new ClickEventHandler(GuiInterface_importClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.cancelClicked -= new ClickEventHandler(GuiInterface_cancelClicked);
            _GuiInterface.importClicked -= new ClickEventHandler(GuiInterface_importClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);

        }

        /// <summary>
        /// Loads the settings on first access and returns the same dictionary afterwards. Assigning
        /// null makes the next read load them again.
        /// </summary>
        public virtual Dictionary<string, AddressBookSettings> AddressBookSettings
        {
            get
            {
                if (_dicAddressbookSettings == null)
                {
                    _dicAddressbookSettings = BelnoZo.Business.AddressBook.AddressBook.getSettings();
                }
                return _dicAddressbookSettings;
            }
            set { _dicAddressbookSettings = value; }
        }

        private void GuiInterface_importClicked()
        {
            // Only sources that are present in AddressBookSettings and ticked on the form end up
            // here. Keys other than the four handled below are skipped.
            Dictionary<string, AddressBookSettings> dicAddressbookSettings = new Dictionary<string, AddressBookSettings>();
            bool cancel = false;

            foreach (KeyValuePair<string, AddressBookSettings> dicEntry in AddressBookSettings)
            {
                switch (dicEntry.Key)
                {
                    // Gmail gets a new DBSettings rather than the stored one, filled with the
                    // entered credentials and a proxy chosen for its Url. If building it throws,
                    // the error is reported and Gmail is left out, while the other sources still
                    // go ahead.
                    case "GMail":
                        if (_GuiInterface.ImportGmail())
                        {
                            try
                            {
                                BelnoZo.Business.AddressBook.AddressBooks.GMail.DBSettings gmailSettings = new BelnoZo.Business.AddressBook.AddressBooks.GMail.DBSettings();
                                gmailSettings.Username = _GuiInterface.GetGmailUserName();
                                gmailSettings.Password = _GuiInterface.GetGmailPassword();
                                gmailSettings.Proxy = ProxyManager.getProxy(gmailSettings.Url, true, BelnoZo.Business.Settings.ProxyAutodetection);
                                dicAddressbookSettings.Add(dicEntry.Key, gmailSettings);
                            }
                            catch (Exception e)
                            {
                                ErrorReporter.report(LogCode.GMAIL_PARAMETERS_NOT_SET, e.Message, false);
                            }
                        }
                        break;

                    // Outlook and Outlook Express pass on their stored settings unchanged.
                    case "Outlook2007":
                        if (_GuiInterface.ImportOutlook())
                        {
                            dicAddressbookSettings.Add(dicEntry.Key, dicEntry.Value);
                        }
                        break;

                    case "OutlookExpress":
                        if (_GuiInterface.ImportOutlookExpress())
                        {
                            dicAddressbookSettings.Add(dicEntry.Key, dicEntry.Value);
                        }
                        break;

                    case "CSV":
                        if (_GuiInterface.ImportCSV())
                        {

                            try
                            {
                                // The stored CSV settings object is updated in place with the
                                // chosen file path, so the cached dictionary keeps that path. If
                                // the stored value is not a CSV DBSettings, the as-cast gives null
                                // and setting FilePath throws. The catch then reports
                                // CSV_PARAMETERS_NOT_SET and CSV is left out.
                                BelnoZo.Business.AddressBook.AddressBooks.CSV.DBSettings csvSettings = (dicEntry.Value as BelnoZo.Business.AddressBook.AddressBooks.CSV.DBSettings);
                                csvSettings.FilePath = _GuiInterface.GetCSVPath();
                                dicAddressbookSettings.Add(dicEntry.Key, csvSettings);
                            }
                            catch (Exception e)
                            {
                                ErrorReporter.report(LogCode.CSV_PARAMETERS_NOT_SET, e.Message, false);
                            }
                        }
                        break;
                }
            }
            if (!cancel)
            {

                // Stops with a message, leaving the form open, when nothing usable was selected.
                // This includes the case where every selected source failed above.
                if (dicAddressbookSettings.Count == 0)
                {
                    _GuiInterface.SetMessage(LogCode.NEED_AT_LEAST_ONE_BOX_SELECTED, GUIKnightRiderType.None);
                    return;
                }

                List<AddressBookEntry> arrEntries = null;
                try
                {
                    _GuiInterface.SetMessage(GUIMessageCode.GETTING_ADDRESSBOOK_ENTRIES, GUIKnightRiderType.Start);
                    arrEntries = GetContacts(dicAddressbookSettings);
                }
                catch (Exception e)
                {
                    // The exception text is compared with fixed code strings, each mapped to its
                    // own LogCode, and any other text shows ADDRESSBOOK_ERROR. arrEntries stays
                    // null, so the form stays open with that message.
                    if (e.Message == "1602")
                    {
                        _GuiInterface.SetMessage(LogCode.GMAIL_CREDENTIALS_NOT_SET, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1603")
                    {
                        _GuiInterface.SetMessage(LogCode.GMAIL_LOGIN_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1604")
                    {
                        _GuiInterface.SetMessage(LogCode.GMAIL_IMPORT_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1605")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_IMPORT_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1606")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_NS_RETRIEVING_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1607")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_CFS_RETRIEVEING_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1608")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_CFI_RETRIEVEING_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1611")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_CONSIDERED_UNSAFE, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1613")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_EXPRESS_IMPORT_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1614")
                    {
                        _GuiInterface.SetMessage(LogCode.CSV_IMPORT_FAILED, GUIKnightRiderType.None);
                    }
                    else if (e.Message == "1615")
                    {
                        _GuiInterface.SetMessage(LogCode.OUTLOOK_WEB_ACCESS_ENABLED, GUIKnightRiderType.None);
                    }
                    else
                    {
                        _GuiInterface.SetMessage(LogCode.ADDRESSBOOK_ERROR, GUIKnightRiderType.None);
                    }
                }

                // Contacts are saved and the form closed only when GetContacts returned a list.
                if (arrEntries != null)
                {
                    SaveEntries(arrEntries);
                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                }
            }
        }

        /// <summary>
        /// Turns entries into new contacts for _FormInfo.Account and stores them with one
        /// ContactFactory.Update call, which runs even when no contact was added. Entries with an
        /// empty Email, or one EmailValidator rejects, are skipped.
        /// </summary>
        protected virtual void SaveEntries(List<AddressBookEntry> pEntries)
        {
            if (pEntries != null)
            {
                List<BelnoZo.Business.Contact> arrContacts = new List<BelnoZo.Business.Contact>();
                for (int i = 0; i < pEntries.Count; i++)
                {
                    if (string.IsNullOrEmpty(pEntries[i].Email) == false && string.IsNullOrEmpty(pEntries[i].Email) == false)
                    {
                        if (EmailValidator.Validate(pEntries[i].Email))
                        {
                            // Duplicates are checked against stored contacts and against
                            // earlier entries in this batch.
                            string sEmail = pEntries[i].Email;
                            if (ContactFactory.getByEmailAndAccount(pEntries[i].Email, _FormInfo.Account) == null
                                && !arrContacts.Exists(delegate(BelnoZo.Business.Contact pContact) { return string.Equals(pContact.Email, sEmail, StringComparison.OrdinalIgnoreCase); }))
                            {
                                BelnoZo.Business.Contact Contact = ContactFactory.Create();
                                Contact.Email = pEntries[i].Email;
                                Contact.Name = pEntries[i].Name;
                                Contact.AccountID = _FormInfo.Account.ID;
                                arrContacts.Add(Contact);
                            }
                        }
                    }
                }
                ContactFactory.Update(arrContacts);
            }
        }

        /// <summary>
        /// Wraps AddressBook.getEntries; any exception from it reaches the mapping in
        /// GuiInterface_importClicked.
        /// </summary>
        protected virtual List<AddressBookEntry> GetContacts(Dictionary<string, AddressBookSettings> pDicToGet)
        {
            return BelnoZo.Business.AddressBook.AddressBook.getEntries(pDicToGet);
        }

        /// <summary>
        /// Closing is enough here, because _GuiInterface_closed does the unhooking.
        /// </summary>
        private void GuiInterface_cancelClicked()
        {
            _GuiInterface.Close();
        }
    }
}
