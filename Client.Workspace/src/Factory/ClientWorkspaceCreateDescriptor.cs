/*
 * Carries everything the workspace factory needs to build a client workspace. The base descriptor
 * supplies label, name, server host and log. This class adds the storage and WebDAV endpoints, the
 * Email2Folder team-member flag, and the import type and option. It also carries the shared ACL,
 * settings, account and connection-manager services. ClientWorkspaces fills it through the
 * parameterless constructor and an object initializer, setting the base fields by property.
 */
namespace Client.Workspace.Factory
{
    using System;
    using Accounts;
    using Acl;
    using Connection.Workspace.Manager;
    using Enums;
    using Logging;
    using Settings;
    using Vault.Status;
    using WSFactory = global::Workspace.Factory;

    /// <summary>
    /// Describes a Vault available to the application. Is used in the fatory when creating vault intances.
    /// </summary>
    public class ClientWorkspaceCreateDescriptor : WSFactory.WorkspaceCreateDescriptor, IClientWorkspaceCreateDescriptor
    {
        public Uri StorageApiUrl { get; set; }
        public Uri WebDAVUrl { get; set; }
        public bool Email2FolderOnlyAllowTeamMembers { get; set; }

        public IAcls Acls { get; set; }
        public ISettings Settings { get; set; }
        /// <summary>
        /// ClientWorkspaces sets this to folder sync or personal depending on where the workspace
        /// comes from.
        /// </summary>
        public VaultType ImportType { get; set; }

        public IClientAccounts Accounts { get; set; }
        public VirtualDriveImportOptions ImportOption { get; set; }
        public IWorkspaceConnectionManager WorkspaceConnectionManager { get; set; }

        /// <summary>
        /// Meant for object initializers; every property stays null or default until it is set.
        /// </summary>
        public ClientWorkspaceCreateDescriptor()
        {
        }
        /// <summary>
        /// Label comes before name in the argument list; these two, the server host name and the
        /// log go to the base descriptor, and the rest are stored as given.
        /// </summary>
        public ClientWorkspaceCreateDescriptor(
            string label,
            string name,
            string serverHostName,
            ILog applicationLog,
            Uri storageApiUrl,
            Uri webDAVUrl,
            bool email2FolderOnlyAllowTeamMembers,
            IAcls acls,
            Client.Settings.ISettings settings,
            VaultType importType,
            IClientAccounts accounts,
            VirtualDriveImportOptions importOption,
            IWorkspaceConnectionManager workspaceConnectionManager)
            : base(
                  label,
                  name,
                  serverHostName,
                  applicationLog)
        {
            this.StorageApiUrl = storageApiUrl;
            this.WebDAVUrl = webDAVUrl;
            this.Email2FolderOnlyAllowTeamMembers = email2FolderOnlyAllowTeamMembers;

            this.Acls = acls;
            this.Settings = settings;
            this.ImportType = importType;

            this.Accounts = accounts;
            this.ImportOption = importOption;
            this.WorkspaceConnectionManager = workspaceConnectionManager;


        }
    }
}
