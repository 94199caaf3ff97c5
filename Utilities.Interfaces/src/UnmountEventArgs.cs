/*
 * Unmount notification: the delegate's handlers receive event data holding the mount point that
 * was unmounted, which the constructor fixes and only a getter exposes.
 */
using Utilities.Interfaces;
using ShellExtension.Data;

namespace Utilities.Interfaces
{
    public delegate void unmountEventHandler(object sender, UnmountEventArgs e);

    public class UnmountEventArgs : System.EventArgs
    {
        /// <summary>
        /// The constructor always overwrites this, so a null argument leaves it null rather than
        /// empty.
        /// </summary>
        private string _strMountPoint = string.Empty;

        public UnmountEventArgs(string pMountPoint)
        {
            _strMountPoint = pMountPoint;
        }

        public string MountPoint
        {
            get {return _strMountPoint;}
        }
    }
}
