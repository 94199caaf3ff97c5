// Stand-in for Microsoft.Office.Interop.Outlook (Outlook's COM interop assembly, not served by any registry): the
// members the Outlook address-book import calls. Like the interop, it starts Outlook through its registered COM
// class (ProgID Outlook.Application) and calls it late-bound; where Outlook is not registered (any system but a
// Windows one with Outlook) creating the Application fails with REGDB_E_CLASSNOTREG (0x80040154), as the interop does.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class Application
    {
        readonly dynamic com;

        public Application()
        {
            Type type = Type.GetTypeFromProgID("Outlook.Application");
            if (type == null)
                throw new COMException("Retrieving the COM class factory for Outlook.Application failed: 80040154 Class not registered", unchecked((int)0x80040154));
            com = Activator.CreateInstance(type);
        }

        public NameSpace GetNamespace(string type) => new NameSpace(com.GetNamespace(type));
    }

    public class NameSpace
    {
        readonly dynamic com;

        internal NameSpace(object pCom) { com = pCom; }

        /// <summary>The underlying MAPI session (IMAPISession) of this Outlook namespace.</summary>
        public object MAPIOBJECT => com.MAPIOBJECT;
    }
}
