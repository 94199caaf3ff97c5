// Stand-in for the NKTWABLib Windows Address Book component (COM, not served by any registry): the members the
// Outlook Express address-book import calls. Like its interop, NKTWAB is the registered COM class (NKTWAB.NKTWAB)
// called late-bound; where it is not registered creating it fails with REGDB_E_CLASSNOTREG (0x80040154).
using System;
using System.Runtime.InteropServices;

namespace NKTWABLib
{
    public class NKTWAB
    {
        readonly dynamic com;

        public NKTWAB()
        {
            Type type = Type.GetTypeFromProgID("NKTWAB.NKTWAB");
            if (type == null)
                throw new COMException("Retrieving the COM class factory for NKTWAB.NKTWAB failed: 80040154 Class not registered", unchecked((int)0x80040154));
            com = Activator.CreateInstance(type);
        }

        public Folder DefaultFolder => new Folder(com.DefaultFolder);
    }

    public class Folder
    {
        readonly dynamic com;

        internal Folder(object pCom) { com = pCom; }

        public IContacts Contacts => new ContactsList(com.Contacts);
    }

    public interface IContacts
    {
        int Count { get; }

        /// <summary>The contact at a 1-based position.</summary>
        Contact this[int index] { get; }
    }

    class ContactsList : IContacts
    {
        readonly dynamic com;

        public ContactsList(object pCom) { com = pCom; }

        public int Count => com.Count;

        public Contact this[int index] => new Contact(com.Item(index));
    }

    public class Contact
    {
        readonly dynamic com;

        internal Contact(object pCom) { com = pCom; }

        public string Name => com.Name;
        public string Email1Address => com.Email1Address;
    }
}
