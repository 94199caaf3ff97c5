/*
 * Client-side file system actions that hand archive work (updating, checking whether a full sync
 * is needed, and reading or clearing events) to the archive passed in. Whether a sync may run is
 * decided separately, from the persistent connection status that the service monitor reports for
 * the workspace.
 */
using System;
using System.Collections.Generic;
using DB.Entity;
using DB.Info;
using SyncLib.Archive;
using SyncLib.Replica;
using Tools;
using log4net;
using BelnoZo.Business.Utils;

namespace BelnoZo.Business.Actions
{
    public class ClientActions : IFileSystemActions
    {
        /// <summary>
        /// Set once by the constructor; every archive-backed method forwards to it.
        /// </summary>
        private IArchive _archive;
        private static readonly ILog Log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ClientActions(IArchive archive)
        {
            _archive = archive;
        }

        #region IFileSystemActions Members

        public void UpdateArchive()
        {
            _archive.UpdateArchive();
        }

        public Tuple<Boolean, String> SyncAllowed(String pWorkspaceName)
        {
            Boolean syncAllowed = true;
            String reason = "";

            // Any status other than OK blocks sync, not only an explicit failure, and the check is
            // made per workspace name.
            if (ServiceMonitorAdapter.getInstance().getStatus(pWorkspaceName, Service.PersistentConnection) != Status.OK)
            {
                syncAllowed = false;
                reason = "The persistent server connection is not available";
                Log.Debug("Returning Client sync not allowed: " + reason);
            }

            // Item1 is the allow flag; Item2 carries the reason, which is set only when sync is
            // refused.
            return new Tuple<Boolean, String>(syncAllowed, reason);
        }

        public Tuple<Boolean, String> FullSyncRequired(String pWorkspaceName)
        {
            // Both the flag and the reason come straight from the archive for this workspace.
            return _archive.FullSyncRequired(pWorkspaceName);
        }

        public void ClearEvents()
        {
            _archive.ClearEvents();
        }

        public List<Event> GetNewEvents()
        {
            return _archive.GetNewEvents();
        }

        public INodeInfo GetNode(String pRelativePath)
        {
            throw new NotImplementedException();
        }

        public List<INodeInfo> GetNodes(String pRelativePath)
        {
            throw new NotImplementedException();
        }

        public Boolean NodeExists(String pRelativePath)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
