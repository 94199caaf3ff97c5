/*
 * Turns context-menu actions arriving over IPC into .NET events that the rest of the shell
 * subscribes to, one event per action type. The constructor hooks the static
 * IpcListener.ipcContextEvent and also builds a ContextMenuRequestListener, which hooks the same
 * event on its own and answers status and vault queries. This class has no case for RequestStatus
 * or IsVault, so those types do nothing here. Each incoming request is dispatched on the thread
 * pool. The event argument is the path the user clicked, except for SyncProblemHandler, which
 * carries none.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ShellExtension.Data;
using Utilities;
using Utilities.Interfaces;

namespace Shell.ContextMenu
{
    public class ContextMenuActionListener
    {
        public event EventHandler<string> SendFolderLink;
        public event EventHandler<string> SendPrideRia;
        public event EventHandler<string> Invite;
        public event EventHandler<string> GetLink;
        public event EventHandler<string> Connect;
        public event EventHandler<string> Disconnect;
        public event EventHandler<string> SyncNow;
        public event EventHandler SyncProblemHandler;
        public event EventHandler<string> CreateDirectory;
        public event EventHandler<string> AddIgnore;
        public event EventHandler<string> RemoveIgnore;
        public event EventHandler<string> Lock;
        public event EventHandler<string> UnLock;

        private readonly ContextMenuRequestListener ContextMenuRequestListener;
        /// <summary>
        /// The brand handle is only passed on to ContextMenuRequestListener, which uses it to build
        /// its reply queue name. Both listeners stay subscribed to the static IPC event for the
        /// life of the process.
        /// </summary>
        public ContextMenuActionListener(string pBrandHandle)
        {
            IpcListener.ipcContextEvent += new EventHandler<ContextEventArguments>(IpcListener_ipcContextEvent);
            this.ContextMenuRequestListener = new ContextMenuRequestListener(pBrandHandle);
        }

        private void IpcListener_ipcContextEvent(object sender, ContextEventArguments e)
        {
            // Running the switch in Task.Run lets the IPC callback return at once. Subscribers can
            // therefore run concurrently, and two requests may be handled in either order.
            Task.Run(() =>
            {
                switch (e.Type)
                {
                    case ContextEventType.Link:
                        // A Link request is split by the kind of the path. A directory raises
                        // SendFolderLink and anything else raises SendPrideRia.
                        if (IsFolder(e.Path))
                            SendFolderLink?.Invoke(this, e.Path);
                        else
                            SendPrideRia?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.Invite:
                        Invite?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.GetLink:
                        GetLink?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.Connect:
                        Connect?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.Disconnect:
                        Disconnect?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.SyncNow:
                        SyncNow?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.CreateDirectory:
                        CreateDirectory?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.SyncProblemHandler:
                        // Unlike every other case, this event gets empty EventArgs rather than the
                        // request path.
                        SyncProblemHandler?.Invoke(this, new EventArgs());
                        break;
                    case ContextEventType.AddIgnore:
                        AddIgnore?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.RemoveIgnore:
                        RemoveIgnore?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.Lock:
                        Lock?.Invoke(this, e.Path);
                        break;
                    case ContextEventType.UnLock:
                        UnLock?.Invoke(this, e.Path);
                        break;
                }
            });
        }

        private bool IsFolder(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
