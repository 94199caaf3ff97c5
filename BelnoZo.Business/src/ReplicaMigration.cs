using System;
using System.Threading.Tasks;
using Logging;
using SyncLib.Client.Replica;
using SyncLib.FilesystemChanges;
using SyncLib.Indexing;

namespace BelnoZo.Business.Replcia.Upgrade
{
    /// <summary>
    /// Written from its caller (ReplicaWrapper): brings a workspace synced before the client kept an index over to
    /// the index-based sync. The replica is indexed in the background; when that succeeds the workspace is marked
    /// indexed and a sync of it is asked for (syncRequired), so local and remote are compared from the new index.
    /// upgradeFinished is raised either way.
    /// </summary>
    public class Migration
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof(Migration));

        public event SyncRequired syncRequired;
        public event EventHandler upgradeFinished;

        public Task Migrate(IFileSystemWatcherWrapper pWatcher, IClientLocalReplica pReplica, IIndexer pIndexer)
        {
            return Task.Run(async () =>
            {
                try
                {
                    if (await pIndexer.IndexAsync())
                    {
                        Workspace ws = WorkspaceFactory.getInstance().getByName(pReplica.WorkspaceName);
                        if (ws != null)
                        {
                            ws.Indexed = true;
                            WorkspaceFactory.getInstance().Update(ws);
                            syncRequired?.Invoke(ws, pReplica);
                        }
                    }
                    else
                        log.Warn("Indexing " + pReplica.WorkspaceName + " for the upgrade to the index-based sync did not complete");
                }
                catch (Exception e)
                {
                    log.Error("Upgrading " + pReplica.WorkspaceName + " to the index-based sync failed", e);
                }
                finally
                {
                    upgradeFinished?.Invoke(this, EventArgs.Empty);
                }
            });
        }
    }
}
