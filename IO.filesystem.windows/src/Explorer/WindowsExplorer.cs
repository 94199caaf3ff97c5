using System;
using System.Runtime.InteropServices;
using Logging;

namespace IO.filesystem.windows.Explorer
{
    internal static class WindowsExplorer
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof(WindowsExplorer));
        /// <summary>
        /// Values for the wEventId argument of SHChangeNotify.
        /// </summary>
        [Flags]
        private enum HChangeNotifyEventID
        {
            /// <summary>
            /// All events have occurred.
            /// </summary>
            SHCNE_ALLEVENTS = 0x7FFFFFFF,

            /// <summary>
            /// A file type association has changed. <b>SHCNF_IDLIST</b>
            /// must be set in the <i>uFlags</i> parameter.
            /// <i>dwItem1</i> and <i>dwItem2</i> are not used and must be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_ASSOCCHANGED = 0x08000000,

            /// <summary>
            /// The attributes of an item or folder have changed.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified in
            /// <i>uFlags</i>. <i>dwItem1</i> contains the item or folder that
            /// has changed. <i>dwItem2</i> is not used and should be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_ATTRIBUTES = 0x00000800,

            /// <summary>
            /// A nonfolder item has been created. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the item that was created.
            /// <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_CREATE = 0x00000002,

            /// <summary>
            /// A nonfolder item has been deleted. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the item that was deleted.
            /// <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_DELETE = 0x00000004,

            /// <summary>
            /// A drive has been added. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the root of the drive that was
            /// added. <i>dwItem2</i> is not used and should be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_DRIVEADD = 0x00000100,

            /// <summary>
            /// A drive has been added and the Shell should create a new
            /// window for the drive. <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b>
            /// must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the root of the drive that was
            /// added. <i>dwItem2</i> is not used and should be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_DRIVEADDGUI = 0x00010000,

            /// <summary>
            /// A drive has been removed. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the root of the drive that was
            /// removed. <i>dwItem2</i> is not used and should be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_DRIVEREMOVED = 0x00000080,

            /// <summary>
            /// Not currently used.
            /// </summary>
            SHCNE_EXTENDED_EVENT = 0x04000000,

            /// <summary>
            /// The amount of free space on a drive has changed.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified in
            /// <i>uFlags</i>. <i>dwItem1</i> contains the root of the drive
            /// on which the free space changed. <i>dwItem2</i> is not
            /// used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_FREESPACE = 0x00040000,

            /// <summary>
            /// Storage media has been inserted into a drive.
            /// <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the root of the drive that contains
            /// the new media. <i>dwItem2</i> is not used and should be
            /// <c>NULL</c>.
            /// </summary>
            SHCNE_MEDIAINSERTED = 0x00000020,

            /// <summary>
            /// Storage media has been removed from a drive.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified in
            /// <i>uFlags</i>. <i>dwItem1</i> contains the root of the drive
            /// from which the media was removed. <i>dwItem2</i> is not
            /// used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_MEDIAREMOVED = 0x00000040,

            /// <summary>
            /// A folder has been created. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the folder that was created.
            /// <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_MKDIR = 0x00000008,

            /// <summary>
            /// A folder on the local computer is being shared via the
            /// network. <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be
            /// specified in <i>uFlags</i>. <i>dwItem1</i> contains the folder
            /// that is being shared. <i>dwItem2</i> is not used and
            /// should be <c>NULL</c>.
            /// </summary>
            SHCNE_NETSHARE = 0x00000200,

            /// <summary>
            /// A folder on the local computer is no longer being shared
            /// via the network. <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must
            /// be specified in <i>uFlags</i>. <i>dwItem1</i> contains the
            /// folder that is no longer being shared. <i>dwItem2</i> is
            /// not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_NETUNSHARE = 0x00000400,

            /// <summary>
            /// The name of a folder has changed. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the previous pointer to an item
            /// identifier list (PIDL) or name of the folder.
            /// <i>dwItem2</i> contains the new PIDL or name of the folder.
            /// </summary>
            SHCNE_RENAMEFOLDER = 0x00020000,

            /// <summary>
            /// The name of a nonfolder item has changed.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified
            /// in <i>uFlags</i>. <i>dwItem1</i> contains the previous PIDL
            /// or name of the item. <i>dwItem2</i> contains the new PIDL or
            /// name of the item.
            /// </summary>
            SHCNE_RENAMEITEM = 0x00000001,

            /// <summary>
            /// A folder has been removed. <b>SHCNF_IDLIST</b> or
            /// <b>SHCNF_PATH</b> must be specified in <i>uFlags</i>.
            /// <i>dwItem1</i> contains the folder that was removed.
            /// <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_RMDIR = 0x00000010,

            /// <summary>
            /// A network connection has been disconnected.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified
            /// in <i>uFlags</i>. <i>dwItem1</i> contains the root of the
            /// disconnected network drive. <i>dwItem2</i> is not used and
            /// should be <c>NULL</c>.
            /// </summary>
            SHCNE_SERVERDISCONNECT = 0x00004000,

            /// <summary>
            /// The contents of an existing folder have changed, but the
            /// folder still exists and has not been renamed.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified in
            /// <i>uFlags</i>. <i>dwItem1</i> contains the folder that has
            /// changed. <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// If a folder has been created, deleted, or renamed, use SHCNE_MKDIR, SHCNE_RMDIR, or
            /// SHCNE_RENAMEFOLDER, respectively, instead.
            /// </summary>
            SHCNE_UPDATEDIR = 0x00001000,

            /// <summary>
            /// An image in the system image list has changed.
            /// <b>SHCNF_DWORD</b> must be specified in <i>uFlags</i>.
            /// </summary>
            SHCNE_UPDATEIMAGE = 0x00008000,

            /// <summary>
            /// An item has been changed but the SHCNE_RENAMEITEM (nonfolder
            /// item) or SHCNE_RENAMEFOLDER (folder) event has not been
            /// sent.
            /// <b>SHCNF_IDLIST</b> or <b>SHCNF_PATH</b> must be specified in
            /// <i>uFlags</i>. <i>dwItem1</i> contains the item that has
            /// changed. <i>dwItem2</i> is not used and should be <c>NULL</c>.
            /// </summary>
            SHCNE_UPDATEITEM = 0x00002000,
        }

        /// <summary>
        /// Values for the uFlags argument of SHChangeNotify: the low bits give the item type and
        /// FLUSH/FLUSHNOWAIT are bits added on top. IDLIST is 0, so it is also the default when no
        /// item type bit is set.
        /// </summary>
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
            SHCNF_FLUSHNOWAIT = 0x2000
        }
        // Import SHChangeNotify
        [DllImport("shell32.dll")]

        static extern void SHChangeNotify(HChangeNotifyEventID wEventId,
            HChangeNotifyFlags uFlags,
            IntPtr dwItem1,
            IntPtr dwItem2);

        /// <summary>
        /// Builds a shell item ID list from a file-system path. The result is unmanaged memory that
        /// the caller must free with FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ILCreateFromPath([In][MarshalAs(UnmanagedType.LPWStr)] string pszPath);

        /// <summary>
        /// Sends SHCNE_UPDATEITEM for one item so the shell redraws it. The ID list is always freed
        /// in finally, even if the notification throws.
        /// </summary>
        public static void RefreshDrivers(string path)
        {

            // This call sits outside the try, so any exception it raises is not logged here; only
            // the notification and the freeing are guarded.
            var ptrToPath = ILCreateFromPath(path);
            try
            {
                SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_IDLIST, ptrToPath, IntPtr.Zero);
            }
            catch (Exception e)
            {
                log.Error("Error while refreshing explorer driver", e);
            }
            finally
            {

                Marshal.FreeCoTaskMem(ptrToPath);
            }
        }

        /// <summary>
        /// Same pattern as RefreshDrivers, but sends SHCNE_ATTRIBUTES, the event used when an
        /// item's attributes change.
        /// </summary>
        public static void Refresh(string path)
        {
            var ptrToPath = ILCreateFromPath(path);
            try
            {
                SHChangeNotify(HChangeNotifyEventID.SHCNE_ATTRIBUTES, HChangeNotifyFlags.SHCNF_IDLIST, ptrToPath, IntPtr.Zero);
            }
            catch (Exception e)
            {
                log.Error("Error while refreshing explorer", e);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptrToPath);
            }
        }

        /// <summary>
        /// SHCNE_ASSOCCHANGED takes no items, so both pointers are zero. Unlike the other two
        /// methods, this call is not wrapped in a try block.
        /// </summary>
        public static void Refresh()
        {
            SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
