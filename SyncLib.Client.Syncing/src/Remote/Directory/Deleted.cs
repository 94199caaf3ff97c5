/*
 * Applies a remote directory deletion to the local replica. Handle resolves the event's relative
 * path, looks for the local directory node first in the shared node cache and then in the replica,
 * and deletes it only when one is found. A directory that is already gone locally returns Success
 * without touching the replica.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using Messaging;
using Messaging.Enum;
using DaldeNor;
using IO;
using IO.Path;
using Logging;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;

namespace SyncLib.Client.Syncing.Remote.Directory
{
    /// <summary>
    /// Directory deleted event on the local replica
    /// </summary>
    public class Deleted : SyncHandler
    {
        public Deleted(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

         

        /// <summary>
        /// The synchronous replica calls run on a worker thread so the caller's thread is not
        /// blocked.
        /// </summary>
        protected override async Task<SyncHandleResult> Handle()
        {
            return await Task.Run(() => 
            {
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

                //Get the Directory Node for this directory
                IDirectoryNode localFileNode = this.nodeCache.GetLocalDirectory(localPath);
                // On a cache miss the replica is asked directly, and the null check below decides
                // whether anything is deleted.
                if(localFileNode == null)
                {
                    this.LocalReplica.TryGetDirectoryNode(localPath, out localFileNode);
                }

                //Already deleted
                if (null == localFileNode)
                {
                    this.syncLog.Info("-----> Delete local directory: directory does not exist locally, nothing to do for " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }

                // Any exception from Delete escapes the Task.Run delegate and faults the awaited
                // task, so it reaches the caller.
                this.LocalReplica.Delete(localPath, NodeType.Directory);

                syncLog.Info("-----> Deleted local directory " + this.CompareEvent.Event.Path);

                return SyncHandleResult.Success;
            });            
        }

        public override string ToString()
        {
            // The prefix marks the handler kind, and the rest of the text comes from the base
            // class.
            return "Remote Directory Deleted => " + base.ToString();
        }
    }
}
