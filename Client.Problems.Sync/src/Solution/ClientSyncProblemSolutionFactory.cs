/*
 * Builds the concrete solution object for a client sync problem. When auto-solving, it first lets
 * ClientSyncProblemAutosolver store a choice on the problem. It then reads the problem's solution
 * info and picks the matching solution class, passing the replica and log group plus the solution
 * path, elected origin, info provider or indexer where a class needs them.
 */
using System;
using IO.Path;
using Logging;
using Problems.Sync;
using Problems.Sync.Solution;
using Sync.Replica;
using SyncLib.Client.Replica;
using SyncLib.Indexing;

namespace Client.Problems.Sync.Solution
{
    public class ClientSyncProblemSolutionFactory : ISyncProblemSolutionFactory<IClientSyncProblem>
    {
        private readonly ISyncProblemSolutionInfoProvider syncProblemSolutionInfoProvider;
        private readonly IClientLocalReplica localReplica;
        private readonly LogGroup logger;
        private readonly IIndexer indexer;

        public ClientSyncProblemSolutionFactory(
            IClientLocalReplica pLocalReplica,
            ISyncProblemSolutionInfoProvider pSyncProblemSolutionInfoProvider,
            LogGroup pLogger,
            IIndexer indexer)
        {
            this.indexer = indexer;
            localReplica = pLocalReplica;
            syncProblemSolutionInfoProvider = pSyncProblemSolutionInfoProvider;
            logger = pLogger;
        }

        public ISyncProblemSolution Create(IClientSyncProblem pSyncProblem, bool pAutoSolve)
        {
            // With auto-solve on, any solution info already on the problem is replaced by the
            // autosolver's choice. With it off, the info must already be set, or reading its type
            // on the next line throws a NullReferenceException.
            if (pAutoSolve)
            {
                SetAutoSolveSolution(pSyncProblem);
            }

            SyncProblemSolutionType pSolutionType = pSyncProblem.SyncProblemSolutionInfo.SyncProblemSolutionType;

            switch (pSolutionType)
            {
                case SyncProblemSolutionType.Retry:
                    return new RetrySyncProblemSolution(pSyncProblem, localReplica, logger);
                case SyncProblemSolutionType.Ignore:
                    return new IgnoreSyncProblemSolution(pSyncProblem, localReplica, logger, syncProblemSolutionInfoProvider);
                case SyncProblemSolutionType.Quarantine:
                    return new QuarantineSyncProblemSolution(pSyncProblem, localReplica, logger);
                case SyncProblemSolutionType.Rename:
                    // Both rename solutions take the SolutionPath stored in the info, which the
                    // autosolver fills in for these types.
                    return new RenameSyncProblemSolution(pSyncProblem, pSyncProblem.SyncProblemSolutionInfo.SolutionPath, localReplica, logger, syncProblemSolutionInfoProvider);
                case SyncProblemSolutionType.RenameLocal:
                    return new RenameLocalSyncProblemSolution(pSyncProblem, pSyncProblem.SyncProblemSolutionInfo.SolutionPath, localReplica, logger, indexer);
                case SyncProblemSolutionType.Conflict:
                    // The autosolver never picks Conflict, so this case only arises from info set
                    // through SetSolutionInfo, which also supplies the ElectedOrigin.
                    return new ConflictSyncProblemSolution(pSyncProblem, pSyncProblem.SyncProblemSolutionInfo.ElectedOrigin, localReplica, logger);
                default:
                    // Reached for any solution type not listed above, and propagates out of
                    // ClientSyncProblem.Solve.
                    throw new Exception("Unknown SyncProblemSolutionType, can't create SyncProblemSolution for [" + pSolutionType + "] on path [" + pSyncProblem.Path.Relative + "]");
            }
        }

        private void SetAutoSolveSolution(IClientSyncProblem pSyncProblem)
        {
            // A fresh autosolver is built on every call; it holds only the replica, so nothing
            // carries over between problems.
            ClientSyncProblemAutosolver mClientSyncProblemAutoSolver = new ClientSyncProblemAutosolver(localReplica);
            mClientSyncProblemAutoSolver.SetAutoSolveSolution(pSyncProblem);
        }
    }
}
