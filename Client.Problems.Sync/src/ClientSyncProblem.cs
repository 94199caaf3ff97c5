/*
 * Represents one client-side sync problem for a path and solves it on demand. The constructor logs
 * its creation. A solution descriptor can be attached through SetSolutionInfo. Solve asks the
 * injected factory for a concrete solution, runs it, counts the attempt and raises a success or
 * failure event.
 */
using System;
using Client.Problems.Sync.Solution;
using IO.Path;
using Logging;
using Problems.Sync;
using Problems.Sync.Solution;
using Sync.Replica;
using SyncLib.DB;

namespace Client.Problems.Sync
{
    internal class ClientSyncProblem : SyncProblem, IClientSyncProblem
    {
        readonly ISyncProblemSolutionFactory<IClientSyncProblem> syncProblemSolutionFactory;
        /// <summary>
        /// Stays null until SetSolutionInfo is called. The factory reads it when building a
        /// solution, so when auto-solve is off it must be set before Solve.
        /// </summary>
        ISyncProblemSolutionInfo syncProblemSolutionInfo;

        public ISyncProblemSolutionInfo SyncProblemSolutionInfo => syncProblemSolutionInfo;

        public ClientSyncProblem(
            IPath path, 
            IO.NodeType pNodeType,
            SyncError syncError, 
            PathOrigin pathOrigin, 
            int maxRetries,
            ISyncProblemSolutionFactory<IClientSyncProblem> syncProblemSolutionFactory,
            ILog problemLog) :
            base(path, pNodeType, syncError, pathOrigin, maxRetries)
        {
            this.syncProblemSolutionFactory = syncProblemSolutionFactory;
            problemLog.Info($"Create \"{syncError}\" sync problem  for {path.Relative}");
        }

        public void SetSolutionInfo(ISyncProblemSolutionInfo pSyncProblemSolutionInfo)
        {
            syncProblemSolutionInfo = pSyncProblemSolutionInfo;
        }

        public override bool Solve(bool pAutoSolve)
        {
            bool success = false;

            // Created outside the try, so an exception thrown by the factory, such as one for an
            // unknown solution type, reaches the caller without counting a retry or raising an
            // event.
            ISyncProblemSolution syncProblemSolution = syncProblemSolutionFactory.Create(this, pAutoSolve);
            try
            {
                success = syncProblemSolution.Solve();
            }
            catch (Exception)
            {
                success = false;
            }
            // Counted on both success and failure, before the event is raised.
            ++retries;

            if (success)
            {
                OnSolveSuccess(new SyncProblemEventArgs(this));
            }
            else
            {
                OnSolveFailed(new SyncProblemEventArgs(this));
            }

            return success;
        }
    }
}
