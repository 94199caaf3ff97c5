/*
 * Reads contacts from a Google account through the GData Contacts client. GetData signs in with
 * the username and password from the settings, sends requests through their proxy, queries the
 * default user's contact feed and adds one entry per email address. Any failure becomes an
 * ArgumentException whose message code depends on the client's error text.
 */
using System;
using System.Collections.Generic;

using Google.GData.Client;
using Google.GData.Contacts;

using BelnoZo.Data.BO;
using BelnoZo.Data.Enumerations;

namespace BelnoZo.Business.AddressBook.AddressBooks.GMail
{
	public class Database : IDatabase
	{
        #region Declarations
        private string _strName;
        private int _intOrder;
        private AddressBookSettings _absSettings;
        #endregion

        #region Properties
        public string Name { get { return _strName; } set { _strName = value; } }
        public int Order { get { return _intOrder; } set { _intOrder = value; } }
        public AddressBookSettings Settings { get { return _absSettings; } set { _absSettings = value; } }
        #endregion

        #region Constructors

        public Database()
        {
            _strName = "";
            _intOrder = 0;
            _absSettings = new GMail.DBSettings();
        }

        #endregion

        #region IAddressBook Members

        public List<AddressBookEntry> GetData(AddressBookSettings pSettings)
        {
            DBSettings dbs = (DBSettings)pSettings;
            List<AddressBookEntry> Arr = new List<AddressBookEntry>();
			try
			{
                ContactsService ServiceObject = new ContactsService("DorneVio Addressbook");
                ServiceObject.setUserCredentials(dbs.Username, dbs.Password);
                // The Proxy property belongs to GDataRequestFactory, so the service's factory is
                // cast to that type, changed, and assigned back.
                GDataRequestFactory rf = (GDataRequestFactory)ServiceObject.RequestFactory;
                rf.Proxy = dbs.Proxy;
                ServiceObject.RequestFactory = rf;
                ContactsQuery qy = new ContactsQuery(ContactsQuery.CreateContactsUri("default"));
                // A single query asks for at most 500 contacts, and no further pages are
                // requested.
                qy.NumberToRetrieve = 500;
                ContactsFeed emailAdresses = ServiceObject.Query(qy);
                foreach (ContactEntry entry in emailAdresses.Entries)
                {
                    foreach (Google.GData.Extensions.EMail email in entry.Emails)
                    {
                        string[] MailParts = entry.Title.Text.ToString().Split("@".ToCharArray());
                        Arr.Add(new AddressBookEntry(MailParts[0], email.Address));
                    }
                }
			}
			catch (Exception ex)
			{
                // The message is checked for credential errors first, then for a captcha request,
                // and anything else gets a general code. The original stays as the inner
                // exception, and the factory's rewrap passes it on as its own inner exception.
                if (ex.Message.Contains("Invalid credentials"))
                {
                    throw new ArgumentException("1602", ex);
                }
                if (ex.Message.Contains("Captcha required"))
                {
                    throw new ArgumentException("1603", ex);
                }
                throw new ArgumentException("1604", ex);
			}
            return Arr;
        }
        #endregion
    }
}
