/*
 * Solves a problem by adding its relative path to the user ignores as a temporary path ignore,
 * through the shared solution info provider. Solve logs and returns false on any exception;
 * otherwise it logs success and returns true.
 */
using System;
using Client.Problems.Sync.Solution;
using IO.Path;
using Logging;
using Logging.Targets;
using Problems.Sync;
using Problems.Sync.Solution;
using Sync.Replica;
using SyncLib.Client.Replica;

namespace Client.Problems.Sync.Solution
{
    public class IgnoreSyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly ISyncProblemSolutionInfoProvider syncProblemSolutionInfoProvider;
        private readonly LogGroup logGroup;

        public IgnoreSyncProblemSolution(ISyncProblem pSyncProblem, IClientLocalReplica pLocalReplica, LogGroup pLogger, ISyncProblemSolutionInfoProvider pSyncProblemSolutionInfoProvider) : base(pSyncProblem, pLocalReplica, pLogger)
        {
            syncProblemSolutionInfoProvider = pSyncProblemSolutionInfoProvider;
            // Result messages go to the sub-group matching both the problem and sync tags; the
            // creation notice goes only to the problem log.
            logGroup = logger.GetSubGroupFromRegex(LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag);
            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"Ignore\" sync problem  solution for " + pSyncProblem.Path.Relative);
        }

        public override bool Solve()
        {

            try
            {
                AddPathToIgnores(syncProblem.Path);
            }
            catch (Exception e)
            {
                logGroup?.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup?.Info(GetType().Name + " successfully solved. Path [" + syncProblem.Path.Relative + "] has been added to UserIgnores as a TempIgnore.");
          
            return true;
        }

        private void AddPathToIgnores(IPath pPath)
        {
            // Registers the relative path with the TempIgnore and Path ignore types. The meaning
            // of the final true flag is decided by AddUserIgnore.
            syncProblemSolutionInfoProvider.Ignores.AddUserIgnore(pPath.Relative, Ignores.UserIgnoreType.TempIgnore, Ignores.UnisonIgnoreType.Path, true);
        }
    }
}
