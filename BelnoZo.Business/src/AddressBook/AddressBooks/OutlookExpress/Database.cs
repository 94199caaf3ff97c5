/*
 * Reads contacts from the Windows address book through the NKTWABLib COM component. GetData walks
 * the default folder's contacts and keeps those with a non-blank first email address. An empty
 * folder and a folder with no usable address both end in code 1611, and other failures map to 1605
 * or 1606.
 */
using System;
using System.Collections.Generic;

using NKTWABLib;

using BelnoZo.Data.Enumerations;
using BelnoZo.Data.BO;

namespace BelnoZo.Business.AddressBook.AddressBooks.OutlookExpress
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
              _absSettings = new OutlookExpress.DBSettings();
          }
          #endregion

          #region IAddressBook Members

          public List<AddressBookEntry> GetData(AddressBookSettings pSettings)
          {
              List<AddressBookEntry> Arr = new List<AddressBookEntry>();
              try
              {
                  NKTWAB nktwab = new NKTWAB();
                  IContacts contacts = nktwab.DefaultFolder.Contacts;
                  // This is thrown inside the try, so the catch below sees the message "1611" and
                  // throws a new 1611 exception with this one as its inner exception.
                  if (contacts.Count == 0) { throw new ArgumentException("1611"); }
                  // The collection is indexed from 1 to Count inclusive. Count is read again on
                  // each pass through nktwab rather than through contacts.
                  for (int i = 1; i <= nktwab.DefaultFolder.Contacts.Count; i++)
                  {
                      NKTWABLib.Contact cont = contacts[i];
                      // Addresses that hold only whitespace are skipped, but a kept address is
                      // stored untrimmed.
                      if (!String.IsNullOrEmpty(cont.Email1Address.Trim()))
                      {
                          Arr.Add(new AddressBookEntry(cont.Name, cont.Email1Address));
                      }
                  }
                  if (Arr.Count == 0) { throw new ArgumentException("1611"); }
              }
              catch (Exception ex)
              {
                  // Codes are chosen in order: a message containing 80040154, then the exact
                  // message "1611", then a general code for everything else.
                  if (ex.Message.Contains("80040154"))
                  {
                      throw new ArgumentException("1605", ex);
                  }
                  if (ex.Message == "1611")
                  {
                      throw new ArgumentException("1611", ex);
                  }
                  throw new ArgumentException("1606", ex);
              }
              return Arr;
          }
        #endregion
    }
}
