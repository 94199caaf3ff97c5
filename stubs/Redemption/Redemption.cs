// Stand-in for the Redemption MAPI library (COM, not served by any registry): the members the Outlook address-book
// import calls. Like Redemption's interop, each class is the registered COM class (Redemption.RDOSession,
// Redemption.MAPIUtils) called late-bound; where Redemption is not registered creating one fails with
// REGDB_E_CLASSNOTREG (0x80040154). Folder items come back as contact or distribution-list objects by message class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>
    /// Each wrapper holds a late-bound COM object and forwards every member to it as a live call.
    /// An RDOSession creates its COM object in its field initializer, so construction itself can
    /// throw; MAPIOBJECT reads or sets the session's MAPI session. GetDefaultFolder leads to
    /// RDOFolder.Items, which enumerates lazily and sorts each item by a case-insensitive
    /// MessageClass prefix. Items of other classes come back as the raw COM object.
    /// </summary>
    public enum rdoDefaultFolders { olFolderContacts = 10 }

    static class Com
    {
        public static object Create(string progId)
        {
            Type type = Type.GetTypeFromProgID(progId);
            if (type == null)
                throw new COMException("Retrieving the COM class factory for " + progId + " failed: 80040154 Class not registered", unchecked((int)0x80040154));
            return Activator.CreateInstance(type);
        }
    }

    public class RDOSession
    {
        readonly dynamic com = Com.Create("Redemption.RDOSession");

        public object MAPIOBJECT { get => com.MAPIOBJECT; set => com.MAPIOBJECT = value; }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders folder) => new RDOFolder(com.GetDefaultFolder((int)folder));

        public RDOAddressBook AddressBook => new RDOAddressBook(com.AddressBook);
    }

    public class RDOAddressBook
    {
        readonly dynamic com;

        internal RDOAddressBook(object pCom) { com = pCom; }

        public string CreateOneOffEntryID(string name, string addressType, string address, bool sendRichInfo, bool unicode)
            => com.CreateOneOffEntryID(name, addressType, address, sendRichInfo, unicode);
    }

    public class RDOFolder
    {
        readonly dynamic com;

        internal RDOFolder(object pCom) { com = pCom; }

        /// <summary>The folder's items: contacts as RDOContactItem, distribution lists as RDODistListItem.</summary>
        public IEnumerable Items
        {
            get
            {
                foreach (dynamic item in (IEnumerable)com.Items)
                {
                    string cls = item.MessageClass;
                    if (cls != null && cls.StartsWith("IPM.DistList", StringComparison.OrdinalIgnoreCase))
                        yield return new RDODistListItem(item);
                    else if (cls != null && cls.StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase))
                        yield return new RDOContactItem(item);
                    else
                        yield return item;
                }
            }
        }
    }

    public class RDOContactItem
    {
        readonly dynamic com;

        internal RDOContactItem(object pCom) { com = pCom; }

        public string Email1AddressType => com.Email1AddressType;
        public string Email1EntryID { get => com.Email1EntryID; set => com.Email1EntryID = value; }
        public string Email1DisplayName => com.Email1DisplayName;
        public string Email1Address => com.Email1Address;
        public string FullName => com.FullName;
    }

    public class RDODistListItem
    {
        readonly dynamic com;

        internal RDODistListItem(object pCom) { com = pCom; }

        public IEnumerable<RDOAddressEntry> Members
        {
            get { foreach (object m in (IEnumerable)com.Members) yield return new RDOAddressEntry(m); }
        }
    }

    public class RDOAddressEntry
    {
        readonly dynamic com;

        internal RDOAddressEntry(object pCom) { com = pCom; }

        public string Type => com.Type;
        public string Name => com.Name;
        public string FirstName => com.FirstName;
        public string LastName => com.LastName;
        public string SMTPAddress => com.SMTPAddress;
        public string Address => com.Address;
    }

    public interface AddressEntry
    {
        string Name { get; }
        string SMTPAddress { get; }
    }

    public interface MAPIUtils
    {
        AddressEntry GetAddressEntryFromID(string entryId);
    }

    public class MAPIUtilsClass : MAPIUtils
    {
        readonly dynamic com = Com.Create("Redemption.MAPIUtils");

        public AddressEntry GetAddressEntryFromID(string entryId) => new Entry(com.GetAddressEntryFromID(entryId));

        class Entry : AddressEntry
        {
            readonly dynamic com;

            public Entry(object pCom) { com = pCom; }

            public string Name => com.Name;
            public string SMTPAddress => com.SMTPAddress;
        }
    }
}
