/*
 * Resolves a sync problem by retrying it: the first replica event found for the problem's path key
 * is reset to CreatedForUpload and saved, so it gets picked up again. If no event remains, nothing
 * changes and the problem still counts as solved.
 */
using System;
using System.Linq;
using Logging;
using Logging.Targets;
using Problems.Sync;
using Problems.Sync.Solution;
using SyncLib.Client.Replica;

namespace Client.Problems.Sync.Solution
{
    public class RetrySyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly LogGroup logGroup;

        public RetrySyncProblemSolution(
            ISyncProblem pSyncProblem,
            IClientLocalReplica pLocalReplica,
            LogGroup pLogger)
            : base(pSyncProblem, pLocalReplica, pLogger)
        {
            logGroup = logger.GetSubGroupFromRegex(new[] { LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag });

            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"RetrySync\" sync problem " +
                    " solution for " + pSyncProblem.Path.Relative);
        }

        public override bool Solve()
        {
            try
            {
                UpdateEventForPath(syncProblem.Path);
            }
            catch (Exception e)
            {
                logGroup.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup.Info(GetType().Name +
                          " successfully solved. Retry is either not needed anymore or will retry event for path [" +
                          syncProblem.Path.Relative + "].");

            return true;
        }

        /// <summary>
        /// Only the first event for the key is reset, whatever its sync type; its direction stays
        /// as it was, and other events for the same key are not touched.
        /// </summary>
        private void UpdateEventForPath(IO.Path.IPath pPath)
        {
            var evt = localReplica.ReplicaEvents.GetAllByPathKey(pPath.Key).FirstOrDefault();
            if (evt == null)
            {
                logGroup.Info("No event found for [" + syncProblem.Path.Relative +
                              "] - retrying not necessary anymore.");
                return;
            }

            evt.SetSyncStatus(SyncLib.DB.SyncStatus.CreatedForUpload);
            localReplica.ReplicaEvents.Update(evt);
        }
    }
}
