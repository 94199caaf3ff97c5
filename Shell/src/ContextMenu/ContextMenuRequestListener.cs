using System;
using System.IO;
using System.Runtime.CompilerServices;
using BelnoZo.Business;
using Shell.Overlay;
using ShellExtension.Data;
using Utilities;
using Utilities.Interfaces;
using Workspace = BelnoZo.Business.Workspace;

namespace Shell.ContextMenu
{
    /// <summary>
    /// Answers status and "is this a vault" queries that the context menu sends over IPC, replying
    /// on a per-brand, per-user private message queue.
    /// </summary>
    public class ContextMenuRequestListener
    {
        private readonly string SenderQueueName;
        public ContextMenuRequestListener(string pBrandHandle)
        {
            IpcListener.ipcContextEvent += new EventHandler<ContextEventArguments>(IpcListener_ipcContextEvent);
            // Queue name is built from the brand handle with spaces stripped, plus the current
            // user name, so each user and brand gets a separate receiver queue.
            SenderQueueName = string.Format(@".\Private$\{0}-{1}.Receiver", string.Format("{0}.WndMsgForm", pBrandHandle).Replace(" ", ""), Environment.UserName);
        }

        private void IpcListener_ipcContextEvent(object sender, ContextEventArguments e)
        {
                // Only the two query types are handled here; action types go to
                // ContextMenuActionListener, which subscribes to the same IPC event.
                switch (e.Type)
                {
                    case ContextEventType.RequestStatus:
                        SendStatus(e);
                        break;
                    case ContextEventType.IsVault:
                        IsVault(e);
                        break;
                }
        }

        /// <summary>
        /// This method is responsible for telling the context menu whether the path belongs to a vault
        /// 
        /// @param pMessage Contains ID, path and type of the message to be sent
        /// 
        /// @return nothing
        /// </summary>
        private void IsVault(ContextEventArguments pMessage)
        {
            // The reply is "True" only when some workspace owns the path, and "False" otherwise.
            Workspace ws = WorkspaceFactory.getInstance().getByPath(pMessage.Path);
            ShellExtensionsControl.Send(SenderQueueName, (new ContextEventMessage()
            {
                ID = pMessage.ID,
                Type = ContextEventType.IsVault,
                Path = pMessage.Path,
                Response = ws == null ? "False" : "True"
            }));
        }
        /// <summary>
        /// This method is responsible for sending the overlay status back to the context menu
        /// 
        /// @param pMessage Contains ID, path and type of the message to be sent
        /// 
        /// @return nothing
        /// </summary>
        private void SendStatus(ContextEventArguments pMessage)
        {
            // Paths outside every workspace are reported as None.
            Overlay.Overlay status = Overlay.Overlay.None;

            Workspace ws = WorkspaceFactory.getInstance().getByPath(pMessage.Path);
            if (ws != null)
            {
                LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(ws);
                // Relative path is the part after the replica's current path, e.g.
                // "C:\Sync\Docs\a.txt" under "C:\Sync" gives "\Docs\a.txt", leading separator
                // kept.
                string relativePath = pMessage.Path.Substring(localReplica.CurrentPath.Length);
                status = Provider.GetOverlayStatusProvider().GetByWorkspace(ws).GetStatus(relativePath);
            }

            ShellExtensionsControl.Send(SenderQueueName, (new ContextEventMessage()
            {
                ID = pMessage.ID,
                Type = ContextEventType.ReceiveStatus,
                Path = pMessage.Path,
                Response = status.ToString()
            }));
        }

        private bool IsFolder(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
