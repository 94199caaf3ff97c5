/*
 * Answers every query about a workspace's waiting sync paths by filtering CachedObjects with LINQ
 * on the workspace ID, then narrowing step by step: each narrower query calls the broader one and
 * adds one condition (status, then direction, then priority). The deletes reuse the same filters.
 * CreateIfNotExists finds or makes the row keyed by file name and direction, and optimizePaths
 * reduces a list to its topmost paths. getInstance makes the single factory lazily on first call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoZo.Business.Syncing;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from ISyncPathFactory and its callers (068 SyncProblemTask, ReportedStolenPipeMsgHandler): the paths
    /// of each workspace waiting to be synced, by state, direction and priority.
    /// </summary>
    public class SyncPathFactory : global::Utilities.CachedFactory<SyncPath>, ISyncPathFactory
    {
        private static ISyncPathFactory _objFactory;

        public static ISyncPathFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new SyncPathFactory();
            return _objFactory;
        }

        /// <summary>
        /// A row whose WorkspaceID text doesn't parse reads as Guid.Empty, so it only matches a
        /// workspace whose ID is Guid.Empty.
        /// </summary>
        public List<SyncPath> getByWorkspace(Workspace objWS) => CachedObjects.Where(p => p.WorkspaceID == objWS.ID).ToList();

        public List<SyncPath> getByWorkspaceAndStatus(Workspace objWS, SyncPathState status) =>
            getByWorkspace(objWS).Where(p => p.Status == status).ToList();

        public List<SyncPath> getByWorkspaceAndStatusAndSyncDirection(Workspace objWS, SyncPathState status, SyncDirection pDirection) =>
            getByWorkspaceAndStatus(objWS, status).Where(p => p.SyncDirection == pDirection).ToList();

        public List<SyncPath> getHighPriorityPathsByWorkspaceAndStatusAndSyncDirection(Workspace objWS, SyncPathState status, SyncDirection pDirection) =>
            getByWorkspaceAndStatusAndSyncDirection(objWS, status, pDirection).Where(p => p.HighPriority).ToList();

        public List<SyncPath> getFailedPathsForWorkspace(Workspace objWS) =>
            getByWorkspace(objWS).Where(p => p.Type == SyncPathType.FailedPath).ToList();

        /// <summary>
        /// Together with getFailedPathsForWorkspace this splits every path of the workspace; a row
        /// with an unreadable Type reads as LocalChange and lands here.
        /// </summary>
        public List<SyncPath> getNonFailedPathsForWorkspace(Workspace objWS) =>
            getByWorkspace(objWS).Where(p => p.Type != SyncPathType.FailedPath).ToList();

        /// <summary>
        /// getByWorkspace returns a fresh list, so Delete doesn't change the collection being
        /// walked.
        /// </summary>
        public void deleteByWorkspace(Workspace objWS) => getByWorkspace(objWS).ForEach(Delete);

        public void deleteByWorkspaceAndStatus(Workspace objWS, SyncPathState status) => getByWorkspaceAndStatus(objWS, status).ForEach(Delete);

        /// <summary>The path of the workspace in that direction, made (state ToSync) and stored when it isn't there yet.</summary>
        public SyncPath CreateIfNotExists(Workspace objWorkspace, string strPath, SyncDirection enmDirection, SyncPathType type, bool pHighPriority)
        {
            // The key is file name plus direction only: the same file queued TwoWay and in another
            // direction gives two rows, and an existing row keeps its own Type and Status.
            SyncPath path = getByWorkspace(objWorkspace).FirstOrDefault(p => p.FileName == strPath && p.SyncDirection == enmDirection);
            if (path == null)
            {
                path = Create();
                path.WorkspaceID = objWorkspace.ID;
                path.FileName = strPath;
                path.SyncDirection = enmDirection;
                path.Type = type;
                path.Status = SyncPathState.ToSync;
            }
            // The |= only raises priority: an existing high-priority row stays high when called
            // with false.
            path.HighPriority |= pHighPriority;
            // Runs for existing rows too, so a newly raised flag is stored.
            Update(path);
            return path;
        }

        /// <summary>The distinct paths, leaving out those that lie inside another path of the list.</summary>
        public List<string> optimizePaths(List<SyncPath> arrFiles)
        {
            // Ordering by length puts a parent before its children. Example: "a", "a/b", "ab"
            // keeps "a" and "ab" and drops "a/b"; "ab" survives because a separator must follow
            // "a".
            List<string> paths = arrFiles.Select(p => p.FileName).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p.Length).ToList();
            List<string> result = new List<string>();
            foreach (string p in paths)
                if (!result.Any(r => p.StartsWith(r + Path.DirectorySeparatorChar) || p.StartsWith(r + "/")))
                    result.Add(p);
            return result;
        }
    }
}
