// Stand-in for CbFlt.CallbackFilter of the CallbackFilter library (EldoS/nsoftware, not served by any registry): only
// the driver install/uninstall members 095_InstallSolFS calls. It is no driver: there is no filter driver on this
// system, so an install is refused with the request in the message, and uninstall answers that nothing is installed.
using System;
using System.IO;

namespace CbFlt
{
    public class CallbackFilter
    {
        public static void InstallDriver(string fileName, string productName, ref bool rebootNeeded)
        {
            throw new NotSupportedException("CallbackFilter stand-in: no filter driver can be installed on this system (asked: " + fileName + " as " + productName + ")");
        }

        public static void UninstallDriver(string productName, ref bool rebootNeeded)
        {
            throw new IOException("CallbackFilter stand-in: no filter driver " + productName + " is installed on this system");
        }
    }
}
