/*
 * Adds client-wide operations over workspaces: loading, opening and closing all of them, and
 * finding folder-sync workspaces of logged-on accounts. It also finds workspaces reached through
 * one access entry and checks permissions for every logged-on account.
 */
using System.Threading.Tasks;
using Client.Vault;
using System.Collections.Generic;
using Workspace;
using DaldeNor;
using Workspace.Info;
using Client.Workspace.Acl;

namespace Client.Workspace
{
    public interface IClientWorkspaces<WorkspaceType, VaultType> : IWorkspaces<WorkspaceType, VaultType>, IWorkspacesInfo<WorkspaceType, VaultType>, ICriticalCancelation
        where WorkspaceType : class, IClientWorkspace<VaultType>
        where VaultType : class, IClientVault
    {
        void Load();

        Task OpenAll();

        Task CloseAll();

        Task<List<WorkspaceType>> RetrieveAllLoggedOnRemoteFolderSyncWorkspaces();

        IEnumerable<WorkspaceType> GetByAcl( IAcl acl );

        void CheckAllLoggedOnAccountsForPermissions();
    }
}
