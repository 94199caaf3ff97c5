/*
 * Resolves a sync problem by renaming the local file or directory to a given path and then
 * rewriting replica state to match. Solve first creates any missing parents of the target.
 * RenameLocalPath then moves the node on disk and collects the old paths. Finally one of two
 * handlers updates the indexer, archive and event tables: a plain rename queues Rename events for
 * the new tree and Delete events for the old paths, while a conflict rename re-queues the old
 * path's remote event as a download. ConstructEventInfo builds every event created here as a local
 * upload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Problems.Sync.Solution;
using IO;
using IO.Path;
using Logging;
using Logging.Targets;
using Problems.Sync;
using Sync.Replica;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.Indexing;

namespace Client.Problems.Sync.Solution
{
    public class RenameLocalSyncProblemSolution : ClientSyncProblemSolution
    {
        private readonly IPath newPath;
        private readonly IIndexer indexer;
        private readonly LogGroup logGroup;

        public RenameLocalSyncProblemSolution(
            ISyncProblem pSyncProblem,
            IPath pNewPath,
            IClientLocalReplica pLocalReplica,
            LogGroup pLogger,
            IIndexer indexer)
            : base(pSyncProblem, pLocalReplica, pLogger)
        {
            newPath = pNewPath;
            this.indexer = indexer;

            // Sub-group that spans the problem and sync log targets; Solve writes its outcome
            // here, while the creation message goes only to the problem log, and the ?. skips it
            // when that log is absent.
            logGroup = logger.GetSubGroupFromRegex(new[] { LogTargets.AllProblemLogTag, LogTargets.AllSyncLogTag });

            logger.GetLogFromRegex(LogTargets.AllProblemLogTag)?.Info("Create \"RenameLocal\" sync problem " +
                    " solution for " + pSyncProblem.Path.Relative);
        }

        public override bool Solve()
        {
            try
            {
                // Parents of the target must exist before the move, or Directory.Move and
                // File.Copy into a missing folder would throw.
                localReplica.CreateParentsForNode(newPath, false);

                if (!RenameLocalPath(newPath, out var oldPaths))
                {
                    return true;
                }

                // The handler is chosen only by the problem's SyncError:
                // AutoresolvedConflictRename takes the conflict branch, and every other error
                // takes the plain rename branch.
                if (syncProblem.SyncError == SyncError.AutoresolvedConflictRename)
                {
                    HandleNodesAndEventsForConflictRename(newPath, oldPaths);
                }
                else
                {
                    HandleNodesAndEventsForRename(newPath, oldPaths);
                }
            }
            catch (System.Exception e)
            {
                logGroup.Error(GetType().Name + " failed to solve: ", e);
                return false;
            }

            logGroup.Info(GetType().Name + " successfully solved. Local problem path [" + syncProblem.Path.Relative +
                          "] has been renamed to [" + newPath.Relative + "].");

            return true;
        }

        /// <summary>
        /// Moves the node and returns the paths it occupied before. For a directory, the old paths
        /// are gathered before the move, because after the move the entries no longer exist under
        /// the old name; listing a directory that is already gone throws, and Solve then returns
        /// false.
        /// </summary>
        private bool RenameLocalPath(IPath pNewPath, out List<IPath> deletedPaths)
        {
            var path = syncProblem.Path.Absolute;
            var newPath = pNewPath.Absolute;
            deletedPaths = new List<IPath>();

            if (syncProblem.NodeType == NodeType.Directory)
            {
                deletedPaths.Add(localReplica.PathFactory.CreateFromAbsolutePath(path));
                // Each entry adds its own path, so the list holds that directory once plus each
                // of its direct entries.
                foreach (var objectPath in Directory.GetFileSystemEntries(path))
                {
                    deletedPaths.Add(localReplica.PathFactory.CreateFromAbsolutePath(objectPath));
                }

                // If the target already exists the move is skipped without notice, yet the old
                // paths gathered above are still returned.
                if (Directory.Exists(path) && !Directory.Exists(newPath))
                {
                    Directory.Move(path, newPath);
                }
            }
            else
            {
                // The file is renamed by copying it and then deleting the source; if the copy
                // throws, the source stays in place and Solve returns false.
                if (File.Exists(path) && !File.Exists(newPath))
                {
                    File.Copy(path, newPath, true);
                    File.Delete(path);
                }

                // Added outside the existence check, so the old path is reported even when no copy
                // happened.
                deletedPaths.Add(localReplica.PathFactory.CreateFromAbsolutePath(path));
            }

            return true;
        }

        /// <summary>
        /// Plain rename: the new path is indexed and a Rename event is queued for it, then the old
        /// location is cleared from the archive and its pending events are dropped before Delete
        /// events for the old paths are queued. NotifyEventChanges is switched on before the first
        /// event is created and stays on afterwards.
        /// </summary>
        private void HandleNodesAndEventsForRename(IPath pNewPath, List<IPath> oldPaths)
        {
            indexer.IndexPath(pNewPath);
            localReplica.ReplicaChanges.NotifyEventChanges = true;
            var newEvent = ConstructEventInfo(pNewPath, EventType.Rename, syncProblem.NodeType);
            localReplica.ReplicaChanges.CreateEvent(newEvent.Path, newEvent);

            if (syncProblem.NodeType == NodeType.File)
            {
                localReplica.Archive.RemoveFile(syncProblem.Path);
                localReplica.ReplicaChanges.DeleteEvent(syncProblem.Path.Relative);

                CreateEventsForRenameDelete(oldPaths);
            }
            else
            {
                // For a directory, the archive subtree and every event under the old relative path
                // are removed first, then events are created for the tree under the new path.
                localReplica.Archive.RemoveDirectory(syncProblem.Path);
                localReplica.ReplicaChanges.DeleteEventsRecursive(syncProblem.Path.Relative);

                // Children are read from the archive at the new path, so only the nodes the
                // archive holds there at this moment get events.
                CreateEventsForMovedDirectory(pNewPath, EventType.Rename);

                CreateEventsForRenameDelete(oldPaths);
            }
        }

        /// <summary>
        /// Conflict rename: after Rename events are queued for the new path, and for its tree in
        /// the case of a directory, the old path's local events are deleted while its remote events
        /// remain. The archive is not touched and no Delete events are created.
        /// </summary>
        private void HandleNodesAndEventsForConflictRename(IPath pNewPath, List<IPath> oldPaths)
        {
            indexer.IndexPath(pNewPath);
            localReplica.ReplicaChanges.NotifyEventChanges = true;

            var newEvent = ConstructEventInfo(pNewPath, EventType.Rename, syncProblem.NodeType);
            localReplica.ReplicaChanges.CreateEvent(newEvent.Path, newEvent);

            if (syncProblem.NodeType == NodeType.Directory)
            {
                CreateEventsForMovedDirectory(pNewPath, EventType.Rename);
            }

            localReplica.ReplicaEvents.Delete(syncProblem.Path.Relative, SyncPathType.Local);

            // Only the first remote event for the old path key is changed to CreatedForUpload with
            // direction Download; any further remote events keep their state.
            var problemEvent = localReplica.ReplicaEvents.GetAllByPathKey(syncProblem.Path.Key)
                .Where(e => e.GetSyncType() == SyncPathType.Remote)
                .FirstOrDefault();
            if (problemEvent != null)
            {
                problemEvent.SetSyncStatus(SyncStatus.CreatedForUpload);
                problemEvent.SetSyncDirection(SyncDirection.Download);
                localReplica.ReplicaEvents.Update(problemEvent);
            }
        }

        /// <summary>
        /// Recursive walk that emits one event for the directory itself, then one per archive
        /// child, and recurses into child directories. For example, a directory a holding files f
        /// and g yields events for a, f and g, all of the given type.
        /// </summary>
        private void CreateEventsForMovedDirectory(IPath pDirectoryPath, EventType type)
        {
            var children = localReplica.Archive.GetDirectoryChildren(pDirectoryPath);

            var folderEventInfo = ConstructEventInfo(pDirectoryPath, type, NodeType.Directory);
            localReplica.ReplicaChanges.CreateEvent(folderEventInfo.Path, folderEventInfo);

            foreach (var child in children)
            {
                var eventInfo = ConstructEventInfo(child.Path, type, child.Type);
                localReplica.ReplicaChanges.CreateEvent(eventInfo.Path, eventInfo);

                if (child.Type == NodeType.Directory)
                {
                    CreateEventsForMovedDirectory(child.Path, type);
                }
            }
        }

        /// <summary>
        /// Queues one Delete event per old path, and each one is tagged with the problem's node
        /// type.
        /// </summary>
        private void CreateEventsForRenameDelete(List<IPath> oldPaths)
        {
            foreach (var path in oldPaths)
            {
                var eventInfo = ConstructEventInfo(path, EventType.Delete,
                    syncProblem.NodeType);

                localReplica.ReplicaChanges.CreateEvent(eventInfo.Path, eventInfo);
            }
        }

        /// <summary>
        /// Each event built here is a local, non-recursive, normal-priority upload with status
        /// CreatedForUpload and Revert off; Path and PathKey are set explicitly from pPath's
        /// relative form and key.
        /// </summary>
        private static IClientEventInfo ConstructEventInfo(IPath pPath, EventType type, NodeType pNodeType)
        {
            var clientEventInfo = new ClientEventInfo(pPath, type, pNodeType)
            {
                SyncDirection = SyncDirection.Upload,
                SyncStatus = SyncStatus.CreatedForUpload,
                SyncType = SyncPathType.Local,
                Path = pPath.Relative,
                PathKey = pPath.Key,
                HighPriority = false,
                RecursiveMode = RecursiveMode.NotRecursive,
                Revert = false
            };
            return clientEventInfo;
        }
    }
}
