/*
 * Represents one workspace, with an optional client vault and a record kept in a roaming database
 * store and a local one. The static Create method loads or inserts the roaming record and fills in
 * missing URLs between the descriptor and the stored row. It then builds an instance with no
 * vault, which callers attach through SetVault before calling Import or Open. Open and Import hand
 * off to the vault and throw when none is set; Open then makes sure a server connection exists in
 * the shared connection manager, keyed by the workspace Name. Close, Remove, Destroy and Dispose
 * tear that state down, and Destroy also deletes the database rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Acl = Client.Workspace.Acl;
using AccessControlCore = AccessControl;
using AccessControlClient = AccessControl.Client;
using AccessControl.Client.Path;
using AccessControlPath = IO.Path;
using ClientAccounts = Client.Accounts;
using ClientVault = Client.Vault;
using DBClient = DB.Client;
using DBLocalWorkspaceEntities = DB.Client.Entity.Local;
using DBWorkspaceEntities = DB.Client.Entity;
using DaldeNor;
using ClientSettings = Client.Settings;
using ClientUnitOfWork = DB.Client.Workspace.UnitOfWork;
using UnitOfWorkFactory = DB.Client.Workspace.UnitOfWork.Factory;
using unifOfWork = DB.UnifOfWork;
using ClientWorkspaceManager = Connection.Workspace.Manager;

namespace Client.Workspace
{
    /// <summary>
    /// Create casts the instance it builds with as, so it returns null unless TClientWorkspace can
    /// hold this exact constructed type.
    /// </summary>
    public class ClientWorkspace<TClientWorkspace, TClientVault> : global::Workspace.Workspace<TClientVault>, IClientWorkspace<TClientVault>
        where TClientWorkspace : class, IClientWorkspace<TClientVault>
        where TClientVault : class, ClientVault.IClientVault
    {
        /// <summary>
        /// Static, so the static Create method can log before any instance exists; instance methods
        /// log through applicationLog from the descriptor instead.
        /// </summary>
        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(ClientWorkspace<TClientWorkspace, TClientVault>));
        /// <summary>
        /// Set on the first Dispose call so that later calls return at once and the vault is not
        /// disposed twice.
        /// </summary>
        private bool disposed = false;
        private readonly Acl.IAcls acls;
        private readonly ClientSettings.ISettings settings;
        private readonly Logging.ILog applicationLog;
        private readonly ClientAccounts.IClientAccounts accounts;
        protected readonly AccessControlPath.IRelativePathFactory relativePathFactory;
        protected readonly ClientWorkspaceManager.IWorkspaceConnectionManager workspaceConnectionManager;
        protected readonly ClientUnitOfWork.Factory.IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFacory;

        public Uri WebDAVUrl { get; private set; }
        public Uri StorageApiUrl { get;  private set; }

        public bool OnlyAllowTeamMembers { get; private set; }

        /// <summary>
        /// May be null, either from the constructor argument or after Dispose; each vault call
        /// below checks it first, and HasVault exposes the same test.
        /// </summary>
        protected TClientVault vault { get; set; }
        public ClientVault.Status.VaultType ImportType { get; private set; }
        public Client.Workspace.Enums.VirtualDriveImportOptions ImportOption { get; private set; }

        public override bool HasVault { get { return this.vault != null; } }

        public ClientWorkspace(Guid id, Factory.IClientWorkspaceCreateDescriptor desc, AccessControlPath.IRelativePathFactory relativePathFactory
                             , ClientUnitOfWork.Factory.IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFacory,
                               TClientVault vault)
            : base(id, desc) 
        {

            // Create passes default here, so a freshly created workspace has no vault until
            // SetVault is called.
            this.vault = vault;
            this.settings = desc.Settings;
            this.ImportType = desc.ImportType;
            this.ImportOption = desc.ImportOption;
            this.acls = desc.Acls;
            this.accounts = desc.Accounts;
            // The descriptor's email-to-folder flag becomes OnlyAllowTeamMembers; Update can
            // change it later.
            this.OnlyAllowTeamMembers = desc.Email2FolderOnlyAllowTeamMembers;
            this.applicationLog = desc.ApplicationLog;
            this.relativePathFactory = relativePathFactory;
            this.workspaceConnectionManager = desc.WorkspaceConnectionManager;
            // When Create built the descriptor, these URLs may already have been filled in from
            // the stored workspace row.
            this.WebDAVUrl = desc.WebDAVUrl;
            this.StorageApiUrl = desc.StorageApiUrl;
            this.clientUnitOfWorkFacory = clientUnitOfWorkFacory;

        }

        /// <summary>
        /// Replaces the reference only; a vault set earlier is neither closed nor disposed here.
        /// </summary>
        public void SetVault(TClientVault clientVault) 
        {
            this.vault = clientVault;
        }

        public override async Task Import() 
        {
            // Import needs an attached vault and throws InvalidOperationException without one,
            // rather than doing nothing.
            if (vault != null)
            {
                await vault.Import(); 
            }
            else { throw new InvalidOperationException(); }
        }

        public override async Task Open() 
        {
            // Open also throws when no vault is attached, and in that case no connection attempt
            // is made.
            if (this.vault != null)
            {  
                await this.vault.Open(); 
            }
            else
            { 
                throw new InvalidOperationException(); 
            }

            // Failures inside this helper are logged and turned into a false result rather than
            // thrown, so a missing server connection does not make Open fail.
            TrySubscribingtoWorspaceConnection();                        
        }

        public override async Task Remove()
        {
            // Unlike Import and Open, Remove does nothing and throws nothing when no vault is
            // attached.
            if (this.vault != null) 
            {
                     
                // Closing first shuts the vault and drops the server connection before the vault's
                // own removal runs.
                await Close();
                await this.vault.Remove();
            }            
        }

        public override async Task Close()
        {           
            if (this.vault != null)
            {               
                await this.vault.Close();
            }

            // Runs even when no vault is attached, so the connection-manager entry for this Name
            // is always asked to go.
            await DisconnectWorkspacesAsync();            
        }


        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            // The vault is cancelled before the base class handles the same cancellation.
            this.vault?.Cancel(info);
            base.DoCancel(confirmCancel, info);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.disposed) { return; }
            // Only the managed vault is released when called from Dispose(); either way the flag
            // is set and the base class is disposed.
            if (disposing)
            {            
                //Cleanup
                this.vault?.Dispose();
                // Clearing the reference makes HasVault false and turns later vault-dependent
                // calls into the null paths above.
                this.vault = default(TClientVault);
            }
            this.disposed = true;
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Creates the connection first, then reads its status so that an entry that ended up
        /// disconnected is removed from the manager.
        /// </summary>
        private async Task ConnectAndSubscribe()
        {
            await ConnectWorkspacesAsync();
            CheckIfConnectionExists();
        }

        protected virtual ClientUnitOfWork.IClientRoamingWorkspaceUnitOfWork GetRoaningWorkspaceUnitOfWork()
        {
            return clientUnitOfWorkFacory.GetRoamingUnitOfWork();
        }

        protected virtual ClientUnitOfWork.IClientLocalWorkspaceUnitOfWork GetLocalWorkspaceUnitOfWork()
        {
            return clientUnitOfWorkFacory.GetLocalUnitOfWork();
        }

        /// <summary>
        /// Looks the connection up by Name and returns its status; a disconnected entry is also
        /// removed from the manager, so the next attempt creates a fresh connection instead of
        /// reusing a dead one.
        /// </summary>
        private Connection.ConnectionStatus CheckIfConnectionExists()
        {
            var connectionObject =  workspaceConnectionManager.GetExistingConnectionForWorkspace(this.Name);
            if (connectionObject.Status == Connection.ConnectionStatus.Disconnected)
            {
                this.workspaceConnectionManager.RemoveConnectionForWorkspace(this.Name);
                return connectionObject.Status;
            }
            return connectionObject.Status;
        }
        /// <summary>
        /// Returns true when a usable connection already exists, or after a connection attempt
        /// finishes; returns false only when something throws along the way.
        /// </summary>
        private async Task<bool> TrySubscribingtoWorspaceConnection()
        {
            try
            {
                try
                {
                    var connection = CheckIfConnectionExists();
                    if(connection== Connection.ConnectionStatus.Disconnected)
                    {
                        // Turning the disconnected status into this exception sends it down the
                        // same create-and-subscribe path as a connection that was not found.
                        throw new AuthenticatedConnection.ConnectionNotFoundProviderException("Disconnected");
                    }                  
                    return true;
                }
                catch (AuthenticatedConnection.ConnectionNotFoundProviderException)
                {
                    this.applicationLog.Debug("Connection for worskspace " + this.Name + " does not exist create and subscribe");
                    // ConnectAndSubscribe reports failure through ConnectWorkspacesAsync's false
                    // result rather than by throwing, so this branch returns true even when the
                    // connection could not be made.
                    await this.ConnectAndSubscribe();
                    return true;
                }
            }
            catch (Exception)
            {
                this.applicationLog.Debug("Failed to connect and subscribe " + this.Name);
                return false;
            }
        }
              

        protected async Task<bool> ConnectWorkspacesAsync ()
        {
            try
            {
                // A URL without a host returns false without contacting the connection manager; a
                // null StorageApiUrl takes the same path.
                if (StorageApiUrl == null || string.IsNullOrEmpty(this.StorageApiUrl.Host))
                {
                    this.applicationLog.Error("Storage API host null or empty");
                    return false;
                }

                this.applicationLog.Debug("Connect " + this.Name);
                // Builds the credential and endpoint providers that the connection manager uses;
                // the host and port come from StorageApiUrl, and the third argument is passed as
                // true.
                var authInfoProvider = new ClientConnection.Provider.AuthInfoProvider(this.accounts, 60000);
                var connectionInfo = new AuthenticatedConnection.Providers.ConnectionInfoProvider(this.StorageApiUrl.Host.ToString(), this.StorageApiUrl.Port, true);
                var workspaceConnProviders = new ClientWorkspaceManager.WorkspaceConnectionProviders
                {
                    AuthInfoProvider = authInfoProvider,
                    ConnectionInfoProvider = connectionInfo
                };

                // Permissions are fetched per workspace Name and handed to the new connection.
                var pathPermissions = this.accounts.GetPathPermissionsForWorkspace(this.Name);

                try
                {
                    // The connection is registered under Name, the same key that
                    // CheckIfConnectionExists and the disconnect path use.
                    await this.workspaceConnectionManager.CreateConnectionForWorkspaceAsync(this.Name, pathPermissions,
                      StorageApiUrl.Host.ToString(), workspaceConnProviders, 30);
                    this.applicationLog.Info("Connected " + this.ToString() + " to " + this.StorageApiUrl.Host);
                    return true;
                }
                catch (Exception e)
                {
                    applicationLog.Error("Connecting " + this.ToString() + " to " + this.StorageApiUrl.Host + 
                        " failed", e);
                    return false;
                }
            }
            catch (Exception e)
            {
                applicationLog.Error("Connecting " + this.ToString() + " to " + this.StorageApiUrl.Host + 
                    " failed", e);
                return false;
            }
        }

        protected async Task DisconnectWorkspacesAsync()
        {
            this.applicationLog.Debug("Disconnect " + this.Name);
            this.accounts.GetPathPermissionsForWorkspace(this.Name);
          
            try
            {

                // Errors are logged and swallowed, so Close and Remove continue even when the
                // disconnect fails.
                await this.workspaceConnectionManager.RemoveConnectionForWorkspaceAsync(this.Name);
                this.applicationLog.Info("Disconnect " + this.ToString() + " from " + base.ServerHostName);
            }
            catch (System.Exception e)
            {
                this.applicationLog.Error("Disconnect " + this.ToString() + " from " + base.ServerHostName +
                    " failed", e);
            }
        }
        public override void ChangeLabel(string label)
        {
            // The in-memory label changes even when no stored row exists for this Name.
            this.Label = label;
            using (ClientUnitOfWork.IClientRoamingWorkspaceUnitOfWork uow = this.GetRoaningWorkspaceUnitOfWork())
            {
                var dbworkspace = uow.Workspaces.GetByName(Name);
                if (dbworkspace != null)
                {
                    dbworkspace.Label = label;
                    // Committed only when the row exists; otherwise the change stays in memory
                    // only.
                    uow.Complete();
                }
            }     
        }

        /// <summary>
        /// Loads the roaming workspace row by name or inserts a new one with a new local replica,
        /// writes the descriptor's settings into it, commits, and returns an instance without a
        /// vault. Returns null when any step throws.
        /// </summary>
        internal static TClientWorkspace Create(Guid id, AccessControlPath.IRelativePathFactory relativePathFactory, ClientUnitOfWork.Factory.IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFacory, Factory.IClientWorkspaceCreateDescriptor desc)
        {
            using (ClientUnitOfWork.IClientRoamingWorkspaceUnitOfWork worksapceUnitOfWork = clientUnitOfWorkFacory.GetRoamingUnitOfWork())
            using (ClientUnitOfWork.IClientLocalWorkspaceUnitOfWork localUnitOfWork = clientUnitOfWorkFacory.GetLocalUnitOfWork())
            {
                try
                {
                    DBWorkspaceEntities.LocalReplica localReplica;
                    var dbworkspace = worksapceUnitOfWork.Workspaces.GetByName(desc.Name);

                    if (dbworkspace == null)
                    {
                        dbworkspace = worksapceUnitOfWork.Workspaces.CreateWorkspace(id, desc.Name, desc.Label);
                        localReplica = worksapceUnitOfWork.LocalReplicas.CreateReplica(desc.Settings.DefaultAutoSyncInterval, 3);
                    }
                    else
                    { 
                        // For an existing row the replica is read from the roaming store, and the
                        // local store is checked for a mounted virtual drive.
                        localReplica = worksapceUnitOfWork.LocalReplicas.GetByID(new Guid(dbworkspace.LocalReplicaID));
                        var dbLocalReplica = localUnitOfWork.LocalReplicas.GetByID(new Guid(dbworkspace.LocalReplicaID));
                        if(dbLocalReplica != null && dbLocalReplica.GetVirtualDriveType() == DBClient.VirtualDriveType.Mounted)
                        {
                            // A mounted local replica overrides the import type requested in the
                            // descriptor.
                            desc.ImportType = ClientVault.Status.VaultType.Mounted;
                        }
                        
                    }

                    dbworkspace.Label = desc.Label;
                    // Booleans are stored as their string forms, so AutoConnect becomes "True".
                    dbworkspace.AutoConnect = true.ToString();
                    dbworkspace.AllowManualRevisions = string.Empty;

                    // The descriptor value wins when present; otherwise the stored value fills the
                    // descriptor. For example, a null descriptor StorageApiUrl with a stored value
                    // gives the instance that stored URL.
                    if (desc.StorageApiUrl != null)
                    {
                        dbworkspace.StorageApiUrl = desc.StorageApiUrl.ToString();
                    }
                    else if (dbworkspace.StorageApiUrl != null)
                    {
                        desc.StorageApiUrl = new Uri(dbworkspace.StorageApiUrl);
                    }

                    if (desc.WebDAVUrl != null)
                    {
                        dbworkspace.WebdavUrl = desc.WebDAVUrl.ToString();
                    }
                    else if (dbworkspace.WebdavUrl != null)
                    {
                        desc.WebDAVUrl = new Uri(dbworkspace.WebdavUrl);
                    }

                    dbworkspace.Email2FolderOnlyAllowTeamMembers = desc.Email2FolderOnlyAllowTeamMembers.ToString();

                    // Keeps the row linked to the replica found or created above; when the lookup
                    // returns null, the existing link stays unchanged.
                    if (localReplica != null)
                    {
                        dbworkspace.LocalReplicaID = localReplica.ID;
                    }
                    worksapceUnitOfWork.Complete();

                    // The ID comes from the stored row, so an existing workspace keeps its stored
                    // ID rather than the id argument.
                    var workspace = new ClientWorkspace<TClientWorkspace, TClientVault>(new Guid(dbworkspace.ID), desc, relativePathFactory, clientUnitOfWorkFacory, default(TClientVault));

                    return workspace as TClientWorkspace;
                }
                catch (Exception e)
                {
                    // Failures, including a stored URL that cannot be parsed, are logged and
                    // become a null result instead of an exception.
                    log.Error("Failed to create or update workspace " + desc.Name + " - " + desc.Label, e);
                    return default(TClientWorkspace);
                }
            }
        }

        /// <summary>
        /// Builds a permission entity for each entry whose email matches a known account and passes
        /// it to the vault; entries with no matching account are skipped.
        /// </summary>
        public void UpdatePermissions(IEnumerable<ClientAPI.Response.Object.Permission> permissions)
        {
            foreach (var paths_permission in permissions)
            {
                var perm = paths_permission;
                var account = this.accounts.GetAccountByEmail(perm.Email);
                if (account != null)
                {
                    // Flags are stored as strings, matching how the other database entity fields
                    // are kept.
                    var dbPermission = new DB.Client.Entity.Permission()
                    {
                        AccountID = account.ID.ToString(),
                        WorkspaceID = this.ID.ToString(),
                        Path = perm.RelativePath,
                        AllowWidget = perm.AllowWidget.ToString(),
                        AllowFolderLink = perm.AllowFolderLink.ToString(),
                        AllowInvite = perm.AllowInvite.ToString(),
                        AllowEmail2Folder = perm.AllowEmail2Folder.ToString(),
                        Status = perm.Status,
                        AccessType = perm.AccessType.ToString()
                    };

                    var permissionData = new AccessControlClient.Path.PathPermissionUpdater.PermissionData()
                    {
                        AccountID = account.ID,
                        Permission = new AccessControlCore.PermissionInfo(new AccessControl.Client.ClientPermission(relativePathFactory, dbPermission))
                    };

                    // Without a vault the permission data is built and then dropped.
                    this.vault?.UpdatePermissions(permissionData);
                } 
            }
        }

        public void Update(string label, Uri storageApiUrl, bool onlyAllowTeamMembers)
        {
            using (ClientUnitOfWork.IClientRoamingWorkspaceUnitOfWork uow = this.GetRoaningWorkspaceUnitOfWork())
            {
                try
                {
                    // The in-memory values are set before the database work, so they change even
                    // when the row is missing or the write throws.
                    this.Label = label;
                    this.StorageApiUrl = storageApiUrl;
                    this.OnlyAllowTeamMembers = onlyAllowTeamMembers;
                    var dbworkspace = uow.Workspaces.GetByName(Name);
                    if (dbworkspace != null)
                    {
                        dbworkspace.Label = label;
                        // A null URL is stored as an empty string rather than null.
                        dbworkspace.StorageApiUrl = storageApiUrl != null ? storageApiUrl.ToString() : string.Empty;
                        dbworkspace.Email2FolderOnlyAllowTeamMembers = onlyAllowTeamMembers.ToString();
                        uow.Complete();
                    }
                }
                catch (Exception)
                {
                    // Failures are logged and not rethrown, so callers cannot tell whether the
                    // write succeeded.
                    this.applicationLog.Error(string.Format("Failed to update workspace ID:{0} Name:{1} ", this.ID, this.Name) +
                                  string.Format("from [Label:{0} StorageUrl:{1} onllyAllowTeamMembers:{2}]  ", this.Label, this.StorageApiUrl != null ? StorageApiUrl.ToString() : "NULL", this.OnlyAllowTeamMembers) +
                                  string.Format("to [Label:{0} StorageUrl:{1} onllyAllowTeamMembers:{2}]", label,storageApiUrl != null ? storageApiUrl.ToString() : "NULL" , onlyAllowTeamMembers)
                                  );
                }
            }
        }

        public async override Task Destroy()
        {
            // The synchronous database work runs on a thread-pool thread so that callers can await
            // it.
            await Task.Run(() => {
            using (ClientUnitOfWork.IClientRoamingWorkspaceUnitOfWork unitOfWork = this.GetRoaningWorkspaceUnitOfWork())
            {

                // The roaming row is looked up by ID, while ChangeLabel and Update look it up by
                // Name.
                var dbworkspace = unitOfWork.Workspaces.Get(this.ID.ToString());
                if (dbworkspace != null)
                {
                    unitOfWork.Workspaces.Remove(dbworkspace);
                    var replica = unitOfWork.LocalReplicas.Get(dbworkspace.LocalReplicaID);
                    if (replica != null)
                    {
                        unitOfWork.LocalReplicas.Remove(replica);
                    }
                    // The workspace row, its replica and its permissions are removed and committed
                    // together in one unit of work.
                    unitOfWork.Permissions.DeleteForWorkspace(dbworkspace);
                    unitOfWork.Complete();
                }
                // Local cleanup runs even when no roaming row was found, but the local replica can
                // only be found through the roaming row's LocalReplicaID.
                using (ClientUnitOfWork.IClientLocalWorkspaceUnitOfWork localUnitOfWork = this.GetLocalWorkspaceUnitOfWork())
                {
                    var localworkspace = localUnitOfWork.Workspaces.Get(this.ID.ToString());
                    if (localworkspace != null)
                    {
                        localUnitOfWork.Workspaces.Remove(localworkspace);
                        if (dbworkspace != null)
                        {
                            var localReplica = localUnitOfWork.LocalReplicas.Get(dbworkspace.LocalReplicaID.ToString());
                            if (localReplica != null)
                            {
                                localUnitOfWork.LocalReplicas.Remove(localReplica);
                            }

                        }
                        // Committed only when a local workspace row existed to remove.
                        localUnitOfWork.Complete();
                    }
                }
              }
            });
        }
    }

}
