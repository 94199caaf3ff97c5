/*
 * Resolves a sync problem by renaming the path on the remote storage and then dropping the
 * replica's events for the old path. The move request is built from the provider's workspace name,
 * account token, location ID and client version. A missing remote source counts as success. Any
 * other non-OK status throws, so Solve returns false and leaves the events untouched.
 */
using System;
using ClientAPI;
using ClientAPI.Request;
using ClientAPI.Response;
using ClientAPI.Response.Storage;
using IO.Path;
using Logging;
using Logging.Targets;
using Problems.Sync;
using Problems.Sync.Solution;
using SyncLib.Client.Replica;

namespace Client.Problems.Sync.Solution
{
    public class RenameSyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly ISyncProblemSolutionInfoProvider syncProblemSolutionInfoProvider;
        private readonly IPath newPath;
        private readonly LogGroup logGroup;

        public RenameSyncProblemSolution(
            ISyncProblem pSyncProblem,
            IPath pNewPath,
            IClientLocalReplica pLocalReplica,
            LogGroup pLogger,
            ISyncProblemSolutionInfoProvider pSyncProblemSolutionInfoProvider)
            : base(pSyncProblem, pLocalReplica, pLogger)
        {
            syncProblemSolutionInfoProvider = pSyncProblemSolutionInfoProvider;
            logGroup = logger.GetSubGroupFromRegex(new[] { LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag });

            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"Rename\" sync problem " +
                    " solution for " + pSyncProblem.Path.Relative);

            newPath = pNewPath;
        }

        public override bool Solve()
        {
            try
            {
                RenameRemotePath(newPath);
                HandleOldPathEvents();
            }
            catch (Exception e)
            {
                logGroup.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup.Info(GetType().Name + " successfully solved. Remote problem path [" + syncProblem.Path.Relative +
                          "] has been renamed to [" + newPath.Relative + "].");

            return true;
        }

        private void RenameRemotePath(IPath pNewPath)
        {
            // SetUri is invoked on the type itself, so the storage URL is set again before every
            // move instead of being passed with the request.
            StorageRequest.SetUri(new Uri(syncProblemSolutionInfoProvider.StorageAPIUrl));
            ClientAPI.Request.Mv moveRequest = new ClientAPI.Request.Mv(syncProblemSolutionInfoProvider.WorkspaceName,
                syncProblemSolutionInfoProvider.AccountToken, syncProblemSolutionInfoProvider.LocationID,
                syncProblemSolutionInfoProvider.ClientVersion, syncProblem.Path.Relative, pNewPath.Relative);
            var requestFactory = new RequestFactory();
            FileMoveResponse moveResponse = requestFactory.Send<FileMoveResponse>(moveRequest);

            // BadPathNode means the source is no longer on the remote side; returning normally
            // lets Solve still delete the old path's events and report success.
            if (moveResponse.Status == Status.BadPathNode)
            {
                logGroup.Info(GetType().Name + ": remote path [" + syncProblem.Path.Relative +
                              "] does not exist anymore, renaming is not needed.");
                return;
            }

            // Any other non-OK status throws; Solve catches it and returns false, and
            // HandleOldPathEvents does not run.
            if (moveResponse.Status != Status.OK)
            {
                throw new Exception("Move API task failed: " + moveResponse.Message);
            }
        }

        /// <summary>
        /// Reached only after the move succeeded or was unnecessary, so the old path's pending
        /// events are removed once the remote side no longer holds that path.
        /// </summary>
        private void HandleOldPathEvents()
        {
            localReplica.ReplicaEvents.Delete(syncProblem.Path.Relative);
        }
    }
}
