/*
 * Extends the workspace sync description with the client-side pieces a sync pass uses: an indexer,
 * the local replica and the collected sync problems.
 */
using Logging;
using Problems.Sync;
using SyncLib.Client.Replica;
using SyncLib.Indexing;
using Client.Problems.Sync;

namespace SyncLib.Client.Syncing
{
    public interface IClientSyncInfo : ISyncInfo
    {
        #region Properties
        IIndexer Indexer { get; }
        IClientLocalReplica LocalReplica { get; }
        ISyncProblems<IClientSyncProblem> SyncProblems { get; }

        #endregion

    }
}
