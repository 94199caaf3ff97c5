/*
 * Tells the Windows shell to refresh its view of a file or of the whole desktop after changes made
 * elsewhere. The path overloads turn a file system path into a shell item ID list with
 * ILCreateFromPath. They pass it to SHChangeNotify with the IDLIST flag, so the shell reads the
 * pointer as that list, and free it in a finally block. The parameterless overload broadcasts an
 * association change with no item, then asks the shell to load icon overlay handlers that are not
 * yet loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Logging;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class SendMessage : ISendMessage
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SendMessage));

        #region Interop declarations and structs

        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
        static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);


        [Flags]
        private enum HChangeNotifyEventID
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000,
            SHCNE_UPDATEITEM = 0x00002000,
        }

        [Flags]
        private enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 0x0003,
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000,
        }

        #endregion

        public void RefreshExplorerDrivers(string path)
        {
            // The shell allocates the ID list, so it must be released with FreeCoTaskMem. If the
            // path cannot be resolved the pointer is zero, which FreeCoTaskMem ignores.
            IntPtr pathToObject = ILCreateFromPath(path);

            try
            {
                // UPDATEITEM reports a changed item, whereas RefreshExplorer(path) reports an
                // attribute change. Only managed exceptions from the call reach the catch, where
                // they are logged and not rethrown.
                SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_IDLIST, pathToObject, IntPtr.Zero);
            }                         
            catch (Exception ex)
            {
                log.Error("Error while refreshing explorer driver", ex);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pathToObject);
            }
        }

        public void RefreshExplorer(string path)
        {
            IntPtr pathToObject = ILCreateFromPath(path);

            try
            {
                SHChangeNotify(HChangeNotifyEventID.SHCNE_ATTRIBUTES, HChangeNotifyFlags.SHCNF_IDLIST, pathToObject, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                log.Error("Error while refreshing explorer", ex);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pathToObject);
            }
        }

        public void RefreshExplorer()
        {
            // Neither call is guarded, so an exception here reaches the caller. The return code of
            // the overlay function is ignored.
            SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            SHLoadNonloadedIconOverlayIdentifiers();
        }

        [DllImport("shell32.dll", EntryPoint = "ILCreateFromPath", CharSet = CharSet.Unicode)]
        public static extern IntPtr ILCreateFromPath([In] [MarshalAs(UnmanagedType.LPWStr)] string pszPath);

        [DllImport("shell32.dll", EntryPoint = "SHLoadNonloadedIconOverlayIdentifiers")]
        private static extern Int32 SHLoadNonloadedIconOverlayIdentifiers();

    }
}
