/*
 * Declares a workspace-info contract for reference-type vaults, adding a query that returns
 * workspace entities and an update that takes those entities with builders.
 */
using System.Collections.Generic;
using Client.Vault;
using Client.Settings;
using Client.Accounts;
using Client.Connection;
using Workspace.Info;
using DB.Client;
using DB.Client.Entity;

namespace Client.Workspace.Info
{
    interface IClientWorkspaceInfoController<T> : IWorkspaceInfoController
        where T : class, IClientVault
    {
        List<DB.Client.Entity.Workspace> GetImportedFolderSyncVaults();
        /// <summary>
        /// Both lists come from the caller; how entries pair up is decided by each implementation.
        /// </summary>
        void UpdateFolderSyncBuilders(List<DB.Client.Entity.Workspace> wokrspaces, List<WorkSpaceInfoBuilder> wsBuilders);
    }
}
