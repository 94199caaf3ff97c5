/*
 * Adds two folder-sync operations to the info controller: listing imported folder-sync workspace
 * rows, and updating info builders from such rows.
 */
using DBW = DB.Client.Entity;
using Client.Vault;
using System.Collections.Generic;
using Workspace;
using Workspace.Info;

namespace Client.Workspace.Info
{
    internal interface IClientWorkspaceInfoController<WorkspaceType, VaultType> : IWorkspaceInfoController<WorkspaceType, VaultType>
        where WorkspaceType : class, IClientWorkspace<VaultType>
        where VaultType : class, IClientVault
    {
        /// <summary>
        /// The :: qualifier makes DBW resolve only as the alias for DB.Client.Entity.
        /// </summary>
        List<DBW::Workspace> GetImportedFolderSyncVaults();

        void UpdateFolderSyncBuilders( List<DBW::Workspace> wokrspaces, List<WorkSpaceInfoBuilder> wsBuilders );
    }
}
