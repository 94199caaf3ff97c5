/*
 * Adds client details to a workspace: the WebDAV and storage endpoints, the team-members-only flag
 * and the import kinds. It also lets callers attach a vault, change the label, endpoint and flag,
 * and apply permission changes; it can be cancelled and disposed.
 */
using ClientAPI.Response.Object;
using Client.Vault;
using Client.Vault.Status;
using DaldeNor;
using System;
using System.Collections.Generic;
using Workspace;

namespace Client.Workspace
{
    public interface IClientWorkspace<TClientVault> : IWorkspace<TClientVault>, ICancellable, IDisposable where TClientVault : class, IClientVault
    {
        Uri WebDAVUrl { get; }

        Uri StorageApiUrl { get; }

        bool OnlyAllowTeamMembers { get; }

        VaultType ImportType { get; }

        Enums.VirtualDriveImportOptions ImportOption { get; }

        void SetVault( TClientVault clientVault );

        void Update( string label, Uri storageApiUrl, bool onlyAllowTeamMembers );

        void UpdatePermissions( IEnumerable<Permission> permissions );
    }
}
