/*
 * Rejects a data-update event for a directory on the remote side: Handle always throws, since a
 * directory carries no binary data.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using DaldeNor;
using IO;
using Logging;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;

namespace SyncLib.Client.Syncing.Remote.Directory
{
    /// <summary>
    /// Directory data updated event on the local replica
    /// </summary>
    public class DataUpdated : SyncHandler
    {
        public DataUpdated(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override Task<SyncHandleResult> Handle()
        {
            //This should never happen
            throw new Exception("Invalid Action - A directory does not have binary data");
        }

        public override string ToString()
        {
            // The Remote prefix separates this handler in logs from the local directory handler of
            // the same name.
            return "Remote Directory Data Updated => " + base.ToString();
        }
    }
}
