/*
 * Declares a contract that maps file server API records to workspace info builders and retrieves
 * all server workspaces.
 */
using Logging;
using SyncLib.Cancellation;
using System.Collections.Generic;

namespace Workspace.Info
{
    public interface IWorkspaceInfoController
    {
        IEnumerable<WorkSpaceInfoBuilder> GetBuildersFromFileServers(List<API.Response.GetFileservers.Fileserver> fileServers);

        void RetrieveAllServerWorkspaces();
    }
}
