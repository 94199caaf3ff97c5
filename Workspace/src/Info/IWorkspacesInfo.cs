/*
 * Declares how a set of available workspaces is refreshed, from workspace objects or WorkspaceInfo
 * records, one at a time or as a sequence, and how active workspaces are listed.
 */
using System.Collections.Generic;
using Vault;

namespace Workspace.Info
{
    public interface IWorkspacesInfo<WorkspaceType, VaultType>
    where WorkspaceType : class, IWorkspace<VaultType> 
    where VaultType : IVault  
    {
        IEnumerable<WorkspaceType> GetActiveWorkspaces ();

        void UpdateAvailableWorkspaces (WorkspaceType workspace);
        void UpdateAvailableWorkspaces (IEnumerable<WorkspaceType> workspaces);
        void UpdateAvailableWorkspaces (WorkspaceInfo workspaceInfo);
        void UpdateAvailableWorkspaces (IEnumerable<WorkspaceInfo> workspaceInfoCollection);
    }   
}
