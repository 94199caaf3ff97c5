/*
 * Reads contacts from the Outlook profile through Outlook automation and the Redemption library.
 * GetData starts Outlook, shares its MAPI session with a Redemption RDOSession, walks the default
 * Contacts folder, and turns each contact, or each member of a distribution list, into an entry.
 * Items that fit neither shape are skipped without notice. A failure outside the item loop becomes
 * an ArgumentException with a message code.
 */
using System;
using System.Collections.Generic;

using Microsoft.Office.Interop.Outlook;

using Redemption;

using BelnoZo.Data.Enumerations;
using BelnoZo.Data.BO;

namespace BelnoZo.Business.AddressBook.AddressBooks.Outlook2007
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
          /// <summary>
          /// Defaults are an empty name, order 0 and empty settings; GetData does not read its
          /// settings argument.
          /// </summary>
          public Database()
          {
              _strName = "";
              _intOrder = 0;
              _absSettings = new Outlook2007.DBSettings();
          }
          #endregion

          #region IAddressBook Members

          public List<AddressBookEntry> GetData(AddressBookSettings pSettings)
          {
              List<AddressBookEntry> Arr = new List<AddressBookEntry>();
              try
              {
                  Application ap = new Application();
                  NameSpace ns = ap.GetNamespace("MAPI");
                  RDOSession aSession = new RDOSession();
                  // Assigning the Outlook namespace's MAPIOBJECT makes the RDOSession use
                  // Outlook's logged-on session rather than opening its own.
                  aSession.MAPIOBJECT = ns.MAPIOBJECT;

                  RDOFolder fldr = aSession.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);

                  AddressBookEntry abe;
                  foreach(object item in fldr.Items)
                  {
                      try
                      {
                          // The cast throws for items that are not contacts, which sends control
                          // to the distribution-list path below. Any other error in this block
                          // takes the same path, fails that second cast, and the item is dropped.
                          RDOContactItem contact = (RDOContactItem)item;
                          // For EX and SMTP addresses, a one-off entry ID is built from the stored
                          // display name, type and address and written into Email1EntryID. It is
                          // then resolved through MAPIUtils to read a name and an SMTP address.
                          // Other types use the contact's full name and raw address as stored.
                          if (contact.Email1AddressType == "EX")
                          {
                              contact.Email1EntryID = aSession.AddressBook.CreateOneOffEntryID(contact.Email1DisplayName, "EX", contact.Email1Address, false, true);

                              MAPIUtils mApiUtils = new MAPIUtilsClass();
                              Redemption.AddressEntry aeCollection = mApiUtils.GetAddressEntryFromID(contact.Email1EntryID);
                              abe = new AddressBookEntry(aeCollection.Name, aeCollection.SMTPAddress);
                          }
                          else if(contact.Email1AddressType == "SMTP")
                          {
                              contact.Email1EntryID = aSession.AddressBook.CreateOneOffEntryID(contact.Email1DisplayName, "SMTP", contact.Email1Address, false, true);

                              MAPIUtils mApiUtils = new MAPIUtilsClass();
                              Redemption.AddressEntry aeCollection = mApiUtils.GetAddressEntryFromID(contact.Email1EntryID);
                              abe = new AddressBookEntry(aeCollection.Name, aeCollection.SMTPAddress);
                          }
                          else
                          {
                              abe = new AddressBookEntry(contact.FullName, contact.Email1Address);
                          }


                          if (!Arr.Contains(abe))
                          {
                              Arr.Add(abe);
                          }
                      }
                      catch
                      {
                          try
                          {
                              // Each member of a distribution list becomes an entry. A member with
                              // no Name is named from its first and last names joined by a space.
                              RDODistListItem list = (RDODistListItem)item;
                              foreach (RDOAddressEntry ent in list.Members)
                              {
                                  // EX members give their SMTPAddress; SMTP and all other types
                                  // give the stored Address.
                                  switch (ent.Type)
                                  {
                                      case "EX":
                                          abe = new AddressBookEntry(ent.Name == null ? ent.FirstName + " " + ent.LastName : ent.Name, ent.SMTPAddress);
                                          break;
                                      case "SMTP":
                                          abe = new AddressBookEntry(ent.Name == null ? ent.FirstName + " " + ent.LastName : ent.Name, ent.Address);
                                          break;
                                      default:
                                          abe = new AddressBookEntry(ent.Name == null ? ent.FirstName + " " + ent.LastName : ent.Name, ent.Address);
                                          break;
                                  }
                                  
                                  if (!Arr.Contains(abe))
                                  {
                                      Arr.Add(abe);
                                  }
                              }
                          }
                          catch
                          {
                          }
                      }

                  }
 
              }
              catch (System.Exception ex)
              {
                  // A message containing 80040154 maps to 1607, and everything else to 1608. The
                  // original is kept as the inner exception, which the factory passes on.
                  if (ex.Message.Contains("80040154"))
                  {
                      throw new ArgumentException("1607", ex);
                  }
                  throw new ArgumentException("1608", ex);
              }
              return Arr;
          }
        #endregion
    }
}
