/*
 * Extends the base workspace descriptor with settable client inputs: storage and WebDAV endpoints,
 * a team-members-only flag, and the access-entry collection. It also carries settings, accounts, a
 * vault import type, a virtual drive import option and a workspace connection manager.
 */
using Accounts;
using Client.Accounts;
using Client.Settings;
using Client.Vault.Status;
using Client.Workspace.Enums;
using Client.Workspace.Acl;
using Connection.Workspace.Manager;
using System;
using Workspace.Factory;

namespace Client.Workspace.Factory
{
    public interface IClientWorkspaceCreateDescriptor : IWorkspaceCreateDescriptor
    {
        Uri StorageApiUrl { get; set; }

        Uri WebDAVUrl { get; set; }

        bool Email2FolderOnlyAllowTeamMembers { get; set; }

        IAcls Acls { get; set; }

        ISettings Settings { get; set; }

        VaultType ImportType { get; set; }

        IClientAccounts Accounts { get; set; }
        
        VirtualDriveImportOptions ImportOption { get; set; }

        IWorkspaceConnectionManager WorkspaceConnectionManager { get; set; }
    }
}
