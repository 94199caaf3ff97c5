/*
 * Fetches an account's permissions for one workspace, optionally limited to one path, and applies
 * them on the client. runHandler first rebuilds pResponse.Permissions from the reply's XML through
 * SetPermissionResponse, which may add a read-only root permission. It then hands each permission
 * to the local replica's updater if a replica is open, or otherwise to an updater from
 * PermissionManager. Finally CheckForFullSync compares the stored permissions with the new list
 * and flags the workspace for a full sync when the root permission changed or no replica is open.
 */
using System.Collections.Generic;
using System.Linq;
using AccessControl;
using AccessControl.Client;
using AccessControl.Client.Path;
using Client.Workspace.Enums;
using Logging;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.Permissions;
using SyncLib.Client.Replica;
using Utilities;

namespace BelnoZo.Business.API.ApiTasks
{
    public class GetPermissionsApiTask : BaseCtrllerLoggedOnApiTask<GetPermissionsApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (GetPermissionsApiTask));

        /// <summary>
        /// The path defaults to null, which leaves the Path argument out of the request.
        /// </summary>
        public GetPermissionsApiTask(Account objAccount, Workspace workspace, string path = null) :
            this(objAccount, workspace.Name, path)
        {
        }

        public GetPermissionsApiTask(Account objAccount, string workspacename, string path) : base(objAccount)
        {
            //Overriding the default settings from the base class
            StringArguments["Task"] = "GetPermissions";
            StringArguments["FileserverName"] = workspacename;
            StringArguments["Email"] = objAccount.Email;
            // Blank or whitespace paths are treated like null and are not sent.
            if (!string.IsNullOrWhiteSpace(path))
            {
                StringArguments["Path"] = path;
            }
        }

        public override void runHandler(GetPermissionsApiResponse pResponse)
        {
            if (!pResponse.Success)
                return;

            // The workspace is looked up again by the FileserverName argument that the constructor
            // stored.
            var workspace = WorkspaceFactory.getInstance().getByName(StringArguments["FileserverName"]);
            var account = _objAccount;
            var localreplica = ReplicaManager.Get(workspace.Name);
            if (localreplica != null)
            {
                CreateFromLocalReplica(pResponse, workspace, account, localreplica);
            }
            else
            {
                CreateFromManager(pResponse, workspace, account);
            }

            // Runs after the permissions have been handed on, so pResponse.Permissions already
            // holds the rebuilt list, including any root permission that was added.
            CheckForFullSync(pResponse, workspace, account);
        }

        private void CreateFromLocalReplica(GetPermissionsApiResponse pResponse, Workspace workspace,
            Account account, IClientLocalReplica localReplica)
        {
            SetPermissionResponse(pResponse, workspace, account);
            // Each permission becomes a PermissionData whose relative paths come from the
            // replica's own path factory, and goes to the replica's PermissionUpdater through
            // UpdateDelayed.
            foreach (var permData in pResponse.Permissions.Select(p => new PathPermissionUpdater.PermissionData
            {
                AccountID = p.AccountID,
                Permission = new PermissionInfo(
                    new ClientPermission(localReplica.PathFactory.GetRelativePathFactory(), p.ToEntity()))
            }))
            {
                localReplica.PermissionUpdater.UpdateDelayed(permData);
            }
        }

        private void CreateFromManager(GetPermissionsApiResponse pResponse, Workspace workspace,
            Account account)
        {
            IPathPermissionUpdater updater;
            // Reuses the workspace's existing updater if there is one. Otherwise it creates one
            // backed by a ClientAccountIDProvider for that workspace.
            if (!PermissionManager.Instance.TryGetPermissionUpdater(workspace.Name, out updater))
            {
                var accountProvider = new ClientAccountIDProvider(workspace.Name);
                updater =
                    PermissionManager.Instance.CreatePermissionUpdaterIfNotExists(
                        workspace.Name, accountProvider, 2d);
            }

            SetPermissionResponse(pResponse, workspace, account);
            // Same mapping as the replica path, except that relative paths come from the global
            // path factory.
            foreach (var permData in pResponse.Permissions.Select(p => new PathPermissionUpdater.PermissionData
            {
                AccountID = p.AccountID,
                Permission = new PermissionInfo(
                    new ClientPermission(IO.Path.GlobalPathFactory.GetRelative(), p.ToEntity()))
            }))
            {
                updater.UpdateDelayed(permData);
            }
        }

        private static void CheckForFullSync(GetPermissionsApiResponse pResponse, Workspace workspace,
            Account account)
        {
            var oldpermtable = PermissionFactory.getInstance()
                .getPermissionsForWorkspaceAndAccount(workspace, account);
            var newpermtable = pResponse.Permissions; //Created from Xml
            // Permissions stored locally but absent from the reply. Except relies on Permission's
            // equality, so what counts as the same permission depends on that type.
            var permtodelete = new List<Permission>(oldpermtable.Except(newpermtable));
            // Entries not loaded from the database, including a root permission that
            // SetPermissionResponse has just created.
            var changedperms = newpermtable.Where(p => !p.FromDatabase).ToList();

            // A full sync is only considered when the workspace has at least one active ACL and
            // its local replica is not an ArchiveReadOnly import.
            if (AclFactory.getInstance().getByWorkspace(workspace).Any(acl => acl.Status == AclState.Active) &&
                LocalReplicaFactory.getInstance().getByWorkspace(workspace).Type !=
                VirtualDriveImportOptions.ArchiveReadOnly)
            {
                if (workspace.FullSyncStatus != FullSyncState.Required)
                {
                    // Both an empty string and "/" mean the root path. Removing the root
                    // permission, or receiving a new one, flags a full sync.
                    if (permtodelete.Any(p => p.RelativePath == "" || p.RelativePath == "/") ||
                        changedperms.Any(p => p.RelativePath == "" || p.RelativePath == "/"))
                    {
                        log.Info("Removed/Updated permission for rootpath on active vault, will Full Sync vault: " +
                                 workspace.Label);
                        workspace.FullSyncStatus = FullSyncState.Required;
                    }
                }
                    
                // Also flags a full sync when no local replica is open for the workspace, unless
                // one is already required.
                if (workspace.FullSyncStatus != FullSyncState.Required && ReplicaManager.Get(workspace.Name) == null)
                {
                    log.Info("Error getting replica for updating permissions, will Full Sync vault: " +
                             workspace.Label);
                    workspace.FullSyncStatus = FullSyncState.Required;
                }
            }
        }

        /**
         * The API level has a special rule for adding the rootpath with readonly permissions
         * if that permission doesn't exist. Since this is a rule on the API level this operation
         * doesn't add a permission but just exist in the local replica.
         *
         * If we havn't got permission to the root path we add one locally but do not set any create, edit
         * rights.
         */

        private static void SetPermissionResponse(GetPermissionsApiResponse pResponse, Workspace workspace,
            Account account)
        {
            // Replaces whatever Permissions the response held with entities built from the raw XML
            // for this workspace ID.
            pResponse.Permissions = PermissionFactory.getInstance()
                .createFromApiXml(pResponse.PermissionsXml, workspace.ID);
            // An empty list gets no added root permission, so a reply with no permissions stays
            // empty.
            if (pResponse.Permissions.Count > 0)
            {
                if (!pResponse.Permissions.Any(p => p.RelativePath == "" || p.RelativePath == "/"))
                {
                    // Reuses the stored root permission for this account if there is one, or else
                    // creates a new record with an empty relative path. Either way it is then
                    // forced to read-only with every extra right switched off.
                    var permission = PermissionFactory.getInstance()
                                         .getPermissionForAccountAndWorkspace(account, workspace, "") ??
                                     PermissionFactory.getInstance().CreateNew(workspace.ID, account.ID, "");
                    permission.AccessType = WorkspaceAccessType.ReadOnly;
                    permission.AllowFolderLink = false;
                    permission.AllowInvite = false;
                    permission.AllowWidget = false;
                    permission.AllowEmail2Folder = false;
                    pResponse.Permissions.Add(permission);
                    if (!permission.FromDatabase) //If was new for this user, FS is changed and should Full Sync
                    {
                        log.Info("FullSync required, created new permissions record: " + workspace.Label);
                        workspace.FullSyncStatus = FullSyncState.Required;
                    }
                }
            }
        }
    }
}
