/*
 * Solves a problem by copying its file into a "Quarantined Items" folder under the local replica
 * root, creating the folder when it is missing. Solve logs and returns false on any exception;
 * otherwise it logs success and returns true.
 */
using System;
using System.IO;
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
    public class QuarantineSyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly LogGroup logGroup;


        public QuarantineSyncProblemSolution(ISyncProblem pSyncProblem, IClientLocalReplica pLocalReplica, LogGroup pLogger) : base(pSyncProblem, pLocalReplica, pLogger)
        {
            logGroup = logger.GetSubGroupFromRegex(LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag);
            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"Quarantine\" sync problem  solution for " + pSyncProblem.Path.Relative);
        }

        public override bool Solve()
        {

            try
            {
                MoveFileToQuarantine(syncProblem.Path);
            }
            catch (Exception e)
            {
                logGroup.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup.Info(GetType().Name + " successfully solved. Moved file [" + syncProblem.Path.Relative + "] to quarantine.");

            return true;
        }

        private void MoveFileToQuarantine(IPath pPath)
        {
            // The quarantine folder sits inside the replica root itself.
            string quarantineFolder = System.IO.Path.Combine(localReplica.Root.Path.Absolute, "Quarantined Items");
            if (!Directory.Exists(quarantineFolder))
            {
                Directory.CreateDirectory(quarantineFolder);
            }

            // Only the file name is kept, so same-named files from different folders map to the
            // same target.
            string filenameWithUsername = System.IO.Path.Combine(quarantineFolder, pPath.Name);
            // The original stays in place. With overwrite set to true, an earlier quarantined file
            // with the same name is replaced.
            File.Copy(pPath.Absolute, filenameWithUsername, true);
        }
    }
}
