/*
 * Rejects a data-update event for a local directory: Handle always throws, because a directory
 * carries no binary data, so such an event reaching this handler ends in an exception instead of a
 * SyncHandleResult.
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

namespace SyncLib.Client.Syncing.Local.Directory
{
    /// <summary>
    /// Directory data updated event on the local replica
    /// </summary>
    public class DataUpdated : SyncHandler
    {
        public DataUpdated(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override Task<SyncHandleResult> Handle()
        {
            //This should never happen
            throw new Exception("Invalid Action - A directory does not have binary data");
        }

        public override string ToString()
        {
            // The prefix tells this handler apart in logs from the file and remote handlers of the
            // same name; the rest of the text comes from the base class.
            return "Local Directory Data Updated => " + base.ToString();
        }
    }
}
