/*
 * Starts, or declines to start, a scheduled sync for one workspace, and forwards cancellation to
 * SyncScheduler. sync first skips workspaces that use a direct server link, are not local, or are
 * not connected; it reconnects instead when auto-reconnect is enabled. It then forces a full sync
 * when the workspace's file-system watcher is missing, stopped or unreadable, and hands a SyncTask
 * to the scheduler.
 */
using Logging;
using BelnoZo.Business;
using BelnoZo.Business.ReplicaWatcher;
using BelnoZo.Business.Syncing;
using SyncLib.Client.Replica;
using SyncLib.FilesystemChanges;

namespace BelnoZo.Presentation
{
    public class Syncer
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(Syncer));

        public static void sync(Workspace pWorkspace)
        {
            // Looks up the replica by workspace name; the second overload does all the work.
            sync(pWorkspace, ReplicaManager.Get(pWorkspace.Name));
        }

        public static void sync(Workspace pWorkspace, IClientLocalReplica pReplica)
        {
            LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace);
            if(localReplica != null && localReplica.DirectServerLink)
            {
                //no need to sync for C2S Links
                return;
            }
            if (pWorkspace.Status != Client.Vault.DriveState.LOCAL || pWorkspace.ConnectStatus != WorkspaceConnectState.CONNECTED) {
                // Only a LOCAL workspace with AutoReConnect gets a connect call, and this method
                // returns without scheduling a sync in that case.
                if (pWorkspace.Status == Client.Vault.DriveState.LOCAL && pWorkspace.AutoReConnect) WorkspaceTask.getInstance().Connect(pWorkspace);
                else log.Info("Not starting sync, Status: " + pWorkspace.Status + " | Connected: " + pWorkspace.ConnectStatus + " | WS: " + pWorkspace.Label);
                return;
            }
            try
            {
                IFileSystemWatcherWrapper vReplicaWatcher = ReplicaWatcherFactory.getByWorkspace(pWorkspace.Name);
                if (vReplicaWatcher == null || !vReplicaWatcher.IsRunning)
                {
                    pWorkspace.FullSyncStatus = FullSyncState.Required;
                    log.Debug("Replicawatcher is not running, will fullsync");
                }
            }
            catch {

                log.Debug("Could not get status of replicawatcher, will fullsync");
                pWorkspace.FullSyncStatus = FullSyncState.Required;
            }

            var task = new SyncTask(pWorkspace, pReplica);
            // The scheduler may return null, and the task then keeps no job reference.
            ISyncJob job = SyncScheduler.schedule(task, pWorkspace);
            if(job != null)
            {
                task.SyncJob = job;
            }
            
        }

        public static void cancel(Workspace pWorkspace)
        {
            SyncScheduler.cancel(pWorkspace.Name);
        }

        public static void cancelAll()
        {
            SyncScheduler.cancelAll();
        }

    }
}
