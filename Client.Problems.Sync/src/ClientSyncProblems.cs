/*
 * Keeps the client's collection of sync problems. Each add method drops any existing problem for
 * the same path and builds a new ClientSyncProblem or ConflictSyncProblem that shares the injected
 * solution factory and log. It then subscribes to the problem's success event, stores it and
 * notifies listeners of the remaining problems.
 */
using System;
using IO.Path;
using Logging;
using Problems.Sync;
using Problems.Sync.Solution;
using Sync.Replica;
using SyncLib.DB;

namespace Client.Problems.Sync
{
    public class ClientSyncProblems : SyncProblems<IClientSyncProblem>, IClientSyncProblems
    {
        private readonly ILog problemLog;
        private readonly ISyncProblemSolutionFactory<IClientSyncProblem> syncProblemSolutionFactory;

        public ClientSyncProblems(
            ISyncProblemSolutionFactory<IClientSyncProblem> pSyncProblemSolutionFactory,
            ILog pProblemLog)
        {
            problemLog = pProblemLog;
            syncProblemSolutionFactory = pSyncProblemSolutionFactory;
        }

        public override bool AddSyncProblem(IPath pPath, IO.NodeType pNodeType, SyncError pSyncError, PathOrigin pPathOrigin)
        {
            // Replacing the old problem means the newest error for a path supersedes the earlier
            // one, along with any solution info that was set on it.
            if (TryGetSyncProblemByPath(pPath, out IClientSyncProblem syncProblem))
            {
                RemoveSyncProblem(syncProblem);
            }

            // The 3 is the maximum number of retries handed to the base problem.
            IClientSyncProblem mSyncProblem = new ClientSyncProblem(
                pPath,
                pNodeType,
                pSyncError,
                pPathOrigin,
                3,
                syncProblemSolutionFactory,
                problemLog);

            // Subscribed before the problem is stored, so any later success reaches
            // SyncProblem_SolveSucces.
            mSyncProblem.SolveSucces += SyncProblem_SolveSucces;
            syncProblems.Add(mSyncProblem);
            OnNotifyRemainingSyncProblems();
            // Returns true in every case once the problem is added.
            return true;
        }

        /// <summary>
        /// Follows the same replace-by-path rule as AddSyncProblem but stores a conflict problem
        /// carrying both sides' event types, sizes and modify dates. ConflictSyncProblem fixes the
        /// error to Conflict and the origin to Local.
        /// </summary>
        public bool AddConflictSyncProblem(IPath pPath, IO.NodeType pNodeType, EventType pLocalEventType, EventType pRemoteEventType, long pLocalSize, long pRemoteSize, DateTime pLocalModifyDate, DateTime pRemoteModifyDate) {
            if (TryGetSyncProblemByPath(pPath, out IClientSyncProblem syncProblem)) {
                RemoveSyncProblem(syncProblem);
            }

            IConflictSyncProblem mSyncProblem = new ConflictSyncProblem(
                pPath,
                pNodeType,
                3,
                syncProblemSolutionFactory,
                pLocalEventType,
                pRemoteEventType,
                pLocalSize,
                pRemoteSize,
                pLocalModifyDate,
                pRemoteModifyDate,
                problemLog);

            mSyncProblem.SolveSucces += SyncProblem_SolveSucces;
            syncProblems.Add(mSyncProblem);
            OnNotifyRemainingSyncProblems();
            return true;
        }
    }
}
