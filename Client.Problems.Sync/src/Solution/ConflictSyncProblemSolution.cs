/*
 * Resolves a conflict by keeping one side's pending event for a path. The event of the side not
 * chosen is deleted from the replica's event store. The chosen side's event, if still present, is
 * set back to WaitingForIndex with an upload or download direction and saved. Solve logs any
 * exception and turns it into a false result.
 */
using System;
using Client.Problems.Sync.Solution;
using IO.Path;
using Logging;
using Logging.Targets;
using Problems.Sync.Solution;

using Sync.Replica;
using SyncLib.Client.Replica;
using SyncLib.DB;
using System.Linq;
using Problems.Sync;

namespace Client.Problems.Sync.Solution
{

    public class ConflictSyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly PathOrigin electedOrigin;
        private readonly LogGroup logGroup;

        public ConflictSyncProblemSolution(ISyncProblem pSyncProblem, PathOrigin pElectedOrigin, IClientLocalReplica pLocalReplica, LogGroup pLogger) : base(pSyncProblem, pLocalReplica, pLogger)
        {
            electedOrigin = pElectedOrigin;
            // Result messages go to the sub-group matching both the problem and sync log tags; the
            // creation notice goes only to the problem log.
            logGroup = logger.GetSubGroupFromRegex(LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag);
            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"Conflict\" sync problem  solution for " + pSyncProblem.Path.Relative);
        }

        public override bool Solve()
        {
            try
            {
                HandleConflictEventsForPath(syncProblem.Path, electedOrigin);
            }
            catch (Exception e)
            {
                logGroup?.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup?.Info(string.Format("{0} successfully solved. Conflict on path [{1}] has been solved by choosing the [{2}] version.",
                GetType().Name, syncProblem.Path.Relative, electedOrigin));

            return true;
        }
        
        private void HandleConflictEventsForPath(IPath pPath, PathOrigin pElectedOrigin)
        {

            // Electing Local drops the Remote event, and electing Remote drops the Local one. For
            // example, electing Local deletes the Remote event, keeps Local and later sets its
            // direction to Upload.
            SyncPathType eventToNeutralize = pElectedOrigin == PathOrigin.Local ?
                SyncPathType.Remote :
                SyncPathType.Local;

            // The deletion runs before the lookup, so only the elected side's event can still be
            // found below.
            localReplica.ReplicaEvents.Delete( pPath.Relative, eventToNeutralize);
            
            SyncPathType eventToKeep = (eventToNeutralize == SyncPathType.Remote) ?
                SyncPathType.Local :
                SyncPathType.Remote;

            // If several events of the kept side exist for the key, only the first one found is
            // updated.
            var eventToKeep_ = localReplica.ReplicaEvents.GetAllByPathKey(pPath.Key).Where(e => e.GetSyncType() == eventToKeep).FirstOrDefault();
            // Finding no event to keep counts as already solved, so the method returns normally
            // and Solve reports success.
            if (eventToKeep_ == null)
            {
                logGroup?.Info("Nothing to do for resolving conflict on path ["+pPath.Relative+"], "+pElectedOrigin.ToString()+ " version chosen but no "+eventToKeep.ToString()+" event found: already solved.");
                return;
            }
            
            SyncDirection eventToKeepDirection = (eventToKeep == SyncPathType.Local) ?
                SyncDirection.Upload :
                SyncDirection.Download;

            // Status and direction are changed on the event object and then written back through
            // Update.
            eventToKeep_.SetSyncStatus(SyncStatus.WaitingForIndex);
            eventToKeep_.SetSyncDirection(eventToKeepDirection);
            localReplica.ReplicaEvents.Update(eventToKeep_);

        }
    }
}
