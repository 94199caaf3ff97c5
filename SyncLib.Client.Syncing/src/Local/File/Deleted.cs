/*
 * Mirrors a file deletion from the local replica onto the remote replica: the event's relative
 * path is resolved with the local replica's path factory, and the remote replica deletes a file
 * node at that path.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using Messaging;
using Messaging.Enum;
using DaldeNor;
using IO;
using Logging;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;
using DeltaSync.DornevioFile;

namespace SyncLib.Client.Syncing.Local.File
{
    /// <summary>
    /// Deleted a file on the local replica
    /// </summary>
    public class Deleted : SyncHandler
    {        
        public Deleted(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) 
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

            // Nothing is checked beforehand; a failing remote delete propagates, and Success is
            // returned only after the delete completes.
            await this.RemoteReplica.Delete(localPath, NodeType.File);

            // The log uses the resolved relative path rather than the raw event path.
            syncLog.Info("-----> Deleted remote file " + localPath.Relative);

            return SyncHandleResult.Success;
        }

        public override string ToString()
        {
            return "Local File Delete => " + base.ToString();
        }
    }
}
