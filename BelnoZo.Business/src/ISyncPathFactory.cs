/*
 * Extends the cached SyncPath factory with creation, deletion and queries scoped to a workspace,
 * filtered by state, sync direction, priority and failure.
 */
using System.Collections.Generic;
using BelnoZo.Business.Syncing;
using Utilities;

namespace BelnoZo.Business
{
    public interface ISyncPathFactory : ICachedFactory<SyncPath>
    {
        /// <summary>
        /// Returns a SyncPath for the given workspace, path string, direction, type and priority
        /// flag.
        /// </summary>
        SyncPath CreateIfNotExists(Workspace objWorkspace, string strPath, SyncDirection enmDirection, SyncPathType type, bool pHighPriority);
        void deleteByWorkspace(Workspace objWS);
        void deleteByWorkspaceAndStatus(Workspace objWS, SyncPathState status);
        List<SyncPath> getByWorkspace(Workspace objWS);
        List<SyncPath> getByWorkspaceAndStatus(Workspace objWS, SyncPathState status);
        List<SyncPath> getByWorkspaceAndStatusAndSyncDirection(Workspace objWS, SyncPathState status, SyncDirection pDirection);
        List<SyncPath> getHighPriorityPathsByWorkspaceAndStatusAndSyncDirection(Workspace objWS, SyncPathState status, SyncDirection pDirection);
        List<SyncPath> getFailedPathsForWorkspace(Workspace objWS);
        List<SyncPath> getNonFailedPathsForWorkspace(Workspace objWS);
        /// <summary>
        /// Takes SyncPath objects and returns plain strings, so callers get paths rather than
        /// SyncPath records.
        /// </summary>
        List<string> optimizePaths(List<SyncPath> arrFiles);
    }
}
