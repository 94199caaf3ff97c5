/*
 * Rejects a revert of a data update for a local directory: Handle logs an error and always throws,
 * since a directory has no binary data to revert.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using DaldeNor;
using Logging;
using IO;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;

namespace SyncLib.Client.Syncing.Local.Directory
{
    public class RevertDataUpdated : SyncHandler
    {
        public RevertDataUpdated(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override Task<SyncHandleResult> Handle()
        {
            // The error is written to the sync log before the exception leaves the handler.
            syncLog.Error("Invalid Action; Revert data upda update local directory");
            throw new Exception("Invalid Action - A directory does not have binary data");
        }

        public override string ToString()
        {
            return "Local Directory Revert Data Updated => " + base.ToString();
        }
    }
}
