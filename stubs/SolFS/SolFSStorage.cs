// Stand-in for SolFSDrv.SolFSStorage of the SolFS library (EldoS/nsoftware, not served by any registry): only the
// driver install/uninstall members InstallSolFSV5 calls. It is no driver: there is no SolFS kernel driver on this
// system, so an install is refused with the request in the message, and uninstall answers that nothing is installed.
using System;
using System.IO;

namespace SolFSDrv
{
    public partial class SolFSStorage
    {
        static string productName;

        public static void Install(string cabFile, string productName, string installDir, bool supportPnP, uint modules, out uint rebootNeeded)
        {
            rebootNeeded = 0;
            throw new NotSupportedException(string.Format("SolFS stand-in: no SolFS driver can be installed on this system (asked: {0} as {1} into '{2}', modules 0x{3:X8})",
                cabFile, productName, installDir, modules));
        }

        public static void Uninstall(string cabFile, string productName, string installDir, out uint rebootNeeded)
        {
            rebootNeeded = 0;
            throw new IOException("SolFS stand-in: no SolFS driver " + productName + " is installed on this system");
        }

        public static void Initialize(string productName) => SolFSStorage.productName = productName;

        public static bool IsIconInstalled(string iconName) => false;

        public static void UninstallIcon(string iconName, out bool rebootNeeded)
        {
            rebootNeeded = false;
            throw new IOException("SolFS stand-in: icon " + iconName + " of " + productName + " is not installed on this system");
        }
    }
}
