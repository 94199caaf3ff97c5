/*
 * Mirrors a directory deletion from the local replica onto the remote replica: the event's
 * relative path is resolved with the local replica's path factory, and the remote replica is asked
 * to delete a directory at that path.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using Messaging;
using Messaging.Enum;
using DaldeNor;
using Logging;
using IO;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;

namespace SyncLib.Client.Syncing.Local.Directory
{
    /// <summary>
    /// Directory deleted event on the local replica
    /// </summary>
    public class Deleted : SyncHandler
    {
        public Deleted(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

            // No existence check is made first; any failure of the remote delete propagates out of
            // Handle, and Success is returned only after the delete has finished.
            await this.RemoteReplica.Delete(localPath, NodeType.Directory);

            syncLog.Info("-----> Deleted remote directory " + this.CompareEvent.Event.Path);

            return SyncHandleResult.Success;
        }

        public override string ToString()
        {
            return "Local Directory Deleted => " + base.ToString();
        }
    }
}
