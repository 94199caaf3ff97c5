/*
 * Keeps the client's set of workspaces in step with the server and with the user's accounts.
 * Poller events and account changes are routed to handlers: workspace created, updated or deleted,
 * and user list changed. The handlers fetch fileservers and permissions through the workspace API,
 * build new workspaces through the factory with a matching ACL, and update, cancel or remove
 * existing ones. The workspaces map is keyed by workspace name, and ACLs link an account to a
 * workspace ID; a workspace counts as active only while it has an active ACL. Dispose detaches
 * every handler attached in the constructor.
 */
using Client.Accounts;
using Client.Accounts.Events;
using ClientAPI.Client.Polling;
using ClientAPI.Response.Object;
using ClientAPI.Response.Pipe;
using ClientAPI.Workspace;
using Connection.Workspace.Manager;
using DB.Client;
using DB.Client.Entity;
using DB.Client.Entity.Local;
using DB.Client.Workspace.UnitOfWork.Factory;
using DB.Repository;
using IO.Path;
using Logging;
using DaldeNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Vault = Client.Vault;
using Permission = ClientAPI.Response.Object.Permission;

namespace Client.Workspace
{
    using Acl;
    using Enums;
    using Factory;
    using Logon;
    using Settings;
    using Vault.Status;
    using WSFactory = global::Workspace.Factory;


    public class ClientWorkspaces<WorkspaceType, VaultType> : global::Workspace.Workspaces<WorkspaceType, VaultType>, IClientWorkspaces<WorkspaceType, VaultType>
        where WorkspaceType : class, IClientWorkspace<VaultType>
        where VaultType : class, Vault.IClientVault
    {
        /// <summary>
        /// Caller tag put into the CancellationInfo of cancellations started by this class.
        /// </summary>
        private const string CALLER = "ClientWorkspaces";

        /// <summary>
        /// Guards Dispose so the handlers are detached and the base is disposed only once.
        /// </summary>
        private bool disposed = false;

        protected readonly IAcls acls;
        protected readonly Client.Settings.ISettings settings;

        protected readonly IClientAccounts accounts;
        protected readonly IWorkspaceApi workspaceApi;
        protected readonly ILogonController logonController;
        protected readonly ClientAPI.Client.Polling.IApiWorkspacePoller workspaceApiEvents;

        protected readonly IRelativePathFactory relativePathFactory;

        protected readonly IWorkspaceConnectionManager workspaceConnectionManager;
        protected readonly IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFactory;

        /// <summary>
        /// Typed factory used here to build workspaces from a ClientWorkspaceCreateDescriptor; the
        /// base class receives the same object cast to the general descriptor type.
        /// </summary>
        protected readonly WSFactory.IWorkspaceFactory<WorkspaceType, VaultType, IClientWorkspaceCreateDescriptor>  factory;

        public ClientWorkspaces(
            IAcls acls,
            Client.Settings.ISettings settings,
            ILog applicationLog,
            IClientAccounts accounts,
            IWorkspaceApi workspaceApi,
            ILogonController logonController,
            ClientAPI.Client.Polling.IApiWorkspacePoller workspaceApiEvents,
            IWorkspaceConnectionManager workspaceConnectionManager,
            IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFactory,
            WSFactory.IWorkspaceFactory<WorkspaceType, VaultType, IClientWorkspaceCreateDescriptor> factory
            ) : base(applicationLog, factory as WSFactory.IWorkspaceFactory<WorkspaceType, VaultType, WSFactory.IWorkspaceCreateDescriptor>)
        {
            this.acls = acls;
            this.settings = settings;
            this.accounts = accounts;
            this.workspaceApi = workspaceApi;
            this.logonController = logonController;
            this.workspaceApiEvents = workspaceApiEvents;
            this.clientUnitOfWorkFactory = clientUnitOfWorkFactory;
            this.workspaceConnectionManager = workspaceConnectionManager;

            // Handlers are attached here and detached in Dispose; until then the poller and the
            // accounts object hold references to this instance and keep calling into it.
            this.workspaceApiEvents.WorkspaceCreated += OnWorkspaceCreated;
            this.workspaceApiEvents.WorkspaceUpdated += OnWorkspaceUpdated;
            this.workspaceApiEvents.WorkspaceDeleted += OnWorkspaceDeleted;
            this.workspaceApiEvents.UserListUpdated += OnUpdateUserList;

            this.accounts.AccountsChanged += OnAccountsAccountsChanged;

            this.factory = factory;

            // The info controller receives this instance as the IWorkspacesInfo collection it
            // works on, so its refreshes act on this class's workspaces.
            this.workspaceInfoController = new Client.Workspace.Info.ClientWorkspaceInfoController<WorkspaceType, VaultType>(
                acls,
                this.applicationLog,
                this.workspaceApi,
                accounts,
                this,
                clientUnitOfWorkFactory
                );
        }

        /// <summary>
        /// Does nothing; in this class workspaces are added by CreateInteractableWorkspace, the
        /// fileserver sync and UpdateAvailableWorkspaces.
        /// </summary>
        public void Load()
        {
        }

        /// <summary>
        /// Open all workspaces that have a vault.
        /// </summary>
        public async Task OpenAll()
        {
            // Workspaces are opened one after another; an exception from one Open leaves the later
            // ones unopened and reaches the caller.
            foreach (WorkspaceType workspace in this.workspaces.Values)
            {
                if (workspace.HasVault) await workspace.Open();
            }
        }

        /// <summary>
        /// Close all workspaces.
        /// </summary>
        public async Task CloseAll()
        {
            foreach (WorkspaceType workspace in this.workspaces.Values)
            {
                // Every workspace is closed, with or without a vault, in sequence; a failing Close
                // ends the loop.
                await workspace.Close();
            }
        }

        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            foreach (var v in workspaces.Values)
            {
                // Each cancel is wrapped so one failing workspace does not stop the others from
                // being cancelled; the confirmation below is sent only after all have been tried.
                try
                {
                    v.Cancel(info);
                }
                catch (Exception ex)
                {
                    applicationLog?.Debug($"{info} failed to cacel vault {v.Name} from vault list", ex);
                    applicationLog.Error($"{info} failed to cacel vault {v.Name} from vault list", ex);
                }
            }

            confirmCancel.Confirm();
        }

        public async Task<List<WorkspaceType>> RetrieveAllLoggedOnRemoteFolderSyncWorkspaces()
        {
            // The remote refresh makes blocking API calls, so it runs on a thread-pool thread; the
            // result is the active folder-sync workspaces as they stand after the refresh.
            return await Task.Run(() =>
            {
                workspaceInfoController.RetrieveAllRemoteWorkspaces();
                return GetFolderSyncWorkspaces().ToList();
            });
        }

        protected IEnumerable<WorkspaceType> GetFolderSyncWorkspaces()
        {
            return
                GetActiveWorkspaces()
                .Where(w => w.ImportType == Client.Vault.Status.VaultType.EsFolderSync);
        }
        public bool CreateInteractableWorkspace(WorkspaceType workspace)
        {
            // Returns what the base Add reports, so false means the workspace was not added.
            return this.Add(workspace);
        }
        public override IEnumerable<WorkspaceType> GetActiveWorkspaces()
        {
            foreach (var w in workspaces.Values)
            {
                // A workspace is active when at least one of its ACLs is in Active state; the
                // check runs lazily, each time the result is enumerated.
                if (acls.GetByWorkspace(w.ID).Any(a => a.State == AclState.Active))
                    yield return w;
            }
        }
        public void CheckAllLoggedOnAccountsForPermissions()
        {
            foreach (IClientAccount acc in this.accounts.GetLoggedOnAccounts())
            {
                // Null entries in the logged-on account list are skipped.
                if (acc != null)
                    UpdateWorkspacesForAccount(acc);
            }
        }

        protected virtual void OnWorkspaceCreated(object sender, PipeMessageEventArgs<NewWorkspace> args)
        {
            try
            {
                // Update the workspace info of ALL workspaces so when a new workspace is created it's also
                // Created locally so it's available to be used.
                workspaceInfoController.RetrieveAllRemoteWorkspaces();

                // The refresh above runs even when the named account is unknown; only a known
                // account gets its fileservers and permissions synced, and that sync refreshes the
                // remote list again at its end.
                IClientAccount account = accounts.GetAccountByServerServerName(args.PipeMessage.AccountName);
                if (account != null)
                {
                    UpdateWorkspacesForAccount(account);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so no exception reaches the poller that raised
                // the event.
                this.applicationLog.Error("On new workspace pol try update account failed", ex);
            }
        }

        protected virtual void OnWorkspaceUpdated(object sender, PipeMessageEventArgs<UpdateWorkspace> args)
        {
            try
            {
                // Messages naming a workspace that is not in the map are ignored.
                WorkspaceType updatedWorkspace = this.GetByName(args.PipeMessage.WorkspaceName);
                if (updatedWorkspace != null)
                {
                    updatedWorkspace.Update(
                        args.PipeMessage.WorkspaceLabel,
                        args.PipeMessage.StorageApiUrl,
                        args.PipeMessage.OnlyAllowTeamMembers);
                }
            }
            catch (Exception ex)
            {
                this.applicationLog.Error("Failed to OnWorkspaceUpdated", ex);
            }


        }

        protected virtual void OnWorkspaceDeleted(object sender, PipeMessageEventArgs<DeleteLocalWorkspace> args)
        {
            try
            {
                // Removing from the map first makes later lookups by this name miss the workspace
                // while it is torn down. The steps then cancel, remove, dispose and destroy it,
                // blocking on each task with Wait, so a failure surfaces as an AggregateException
                // caught below.
                if (this.workspaces.TryRemove(args.PipeMessage.WorkspaceName, out WorkspaceType w))
                {
                    w.Cancel(new CancellationInfo(CALLER, "Workspace pip message Delete workspace"));
                    w.Remove().Wait();
                    w.Dispose();
                    w.Destroy().Wait();
                }
            }
            catch (Exception ex)
            {
                this.applicationLog.Error("Failed to OnWorkspaceDeleted", ex);
            }


        }

        protected virtual void OnUpdateUserList(object sender, PipeMessageEventArgs<UpdateUserList> args)
        {
            try
            {
                WorkspaceType w = this.GetByName(args.PipeMessage.WorkspaceName);

                if (w != null)
                {
                    // Only accounts that hold an active ACL on the workspace and are logged on get
                    // permissions fetched; ToList snapshots the ACLs before the API calls start.
                    foreach (var acl in this.acls.GetByWorkspaceAndStatus(w.ID, AclState.Active).ToList())
                    {
                        IClientAccount account = this.accounts.GetAccountById(acl.AccountID);
                        if (account == null || !account.IsLoggedOn)
                            continue;

                        // Permissions are fetched with the account's own token and email for this
                        // workspace name.
                        List<Permission> permissions = workspaceApi.GetPermissions(account.Token, account.Email, w.Name, null);
                        w.UpdatePermissions(permissions);
                    }
                }
                else
                {
                    // A user-list change for a workspace not in the map is treated as new access:
                    // the named account is synced so its workspaces can be created.
                    IClientAccount account = accounts.GetAccountByServerServerName(args.PipeMessage.AccountName);
                    if (account != null)
                    {
                        UpdateWorkspacesForAccount(account);
                    }

                    this.accounts.UpdateAccount(account);
                }
            }
            catch (Exception ex)
            {
                this.applicationLog.Error("Failed to OnUpdateUserList", ex);
            }
        }

        private void OnAccountsAccountsChanged(object sender, AccountsChangedEventArgs e)
        {
            // Logon is called before the checks below read IsLoggedOn.
            this.accounts.Logon();
            foreach (var w in workspaces.Values)
            {
                foreach (var acl in this.acls.GetByWorkspaceAndStatus(w.ID, AclState.Active).ToList())
                {
                    IClientAccount account = this.accounts.GetAccountById(acl.AccountID);
                    // A workspace with an active ACL whose account is known but not logged on is
                    // cancelled and removed, but it stays in the map; unknown accounts are
                    // skipped. A workspace with several such ACLs is cancelled once per ACL.
                    if (account != null && !account.IsLoggedOn)
                    {
                        w.Cancel(new CancellationInfo(CALLER, "no logged on account"));
                        w.Remove().Wait();
                    }
                }
            }
        }

        private void UpdateWorkspacesForAccount(IClientAccount account)
        {
            try
            {
                // Order matters: workspaces for the account's fileservers must exist with their
                // ACLs before the permission loop below can reach them through GetByAcl.
                var fileservers = workspaceApi.GetFileservers(account.Token);
                CreateOrUpdateWorkspacesByFileServers(account, fileservers);

                // Update the permissions for all the new and existing workspaces
                foreach (Acl.IAcl acl in acls.GetByAccount(account))
                {
                    // GetByAcl matches on workspace ID, so each of the account's ACLs yields the
                    // workspace it grants.
                    foreach (WorkspaceType w in this.GetByAcl(acl))
                    {
                        List<Permission> permissions = workspaceApi.GetPermissions(account.Token, account.Email, w.Name, null);
                        w.UpdatePermissions(permissions);
                    }
                }

                this.workspaceInfoController.RetrieveAllRemoteWorkspaces();
                this.accounts.UpdateAccount(account);
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown by CreateOrUpdateWorkspacesByFileServers, is
                // logged here and not passed on; the steps after the failing one are skipped.
                this.applicationLog.Error("Failed toUpdateWorkspacesForAccount", ex);
            }
        }

        private void CreateOrUpdateWorkspacesByFileServers(IClientAccount account, List<Fileserver> fileServers)
        {
            try
            {
                foreach (var fileserver in fileServers)
                {
                    if (this.workspaces.TryGetValue(fileserver.Name, out WorkspaceType w))
                    {
                        // Only a label change triggers Update, which then also passes the URL and
                        // the flag; a changed URL or flag with an unchanged label is not applied
                        // here.
                        if (w.Label != fileserver.Label)
                        {
                            w.Update(fileserver.Label, fileserver.StorageApiUrl, fileserver.OpenEmail2Folder);
                        }

                        // An ACL for this account is added only when the workspace has no ACL at
                        // all; if any account already holds one, none is created for this account.
                        if (this.acls.GetByWorkspace(w.ID).Count() == 0)
                        {
                            this.acls.Create(account.ID, w.ID, String.Empty, account.CryptKey);
                        }

                    }
                    else
                    {
                        //create new strcture
                        var createInfo = new ClientWorkspaceCreateDescriptor
                        {
                            Name = fileserver.Name,
                            Label = fileserver.Label,
                            StorageApiUrl = fileserver.StorageApiUrl,
                            WebDAVUrl = fileserver.WebDAVUrl,
                            Email2FolderOnlyAllowTeamMembers = fileserver.OpenEmail2Folder,
                            Acls = acls,
                            Accounts = accounts,
                            ApplicationLog = applicationLog,
                            ImportOption = VirtualDriveImportOptions.AutoDetect,
                            ImportType = Client.Vault.Status.VaultType.EsPersonal,
                            Settings = settings, 
                            ServerHostName = fileserver.StorageApiUrl.Host,
                            WorkspaceConnectionManager = workspaceConnectionManager
                        };

                        // The same ID is given to the workspace and to its ACL, which is what
                        // links them.
                        Guid workspaceID = Guid.NewGuid();

                        WorkspaceType workspace = factory.CreateWorkspace(workspaceID, createInfo);

                        // A null from the factory creates neither the workspace nor the ACL.
                        if (workspace != null)
                        {
                            acls.Create(account.ID, workspaceID, string.Empty, account.CryptKey);
                            Add(workspace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.applicationLog.Error("Failed to CreateOrUpdateWorkspacesByFileServers after UpdateWorkspacesForAccount", ex);
                // Rethrown so UpdateWorkspacesForAccount skips its permission update for this
                // account.
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here without touching the handlers or the base.
            if (disposed)
                return;

            // Handlers are detached only when disposing is true; the base disposal runs in either
            // case.
            if (disposing)
            {
                // Unsubscribe from events.
                this.workspaceApiEvents.WorkspaceCreated -= OnWorkspaceCreated;
                this.workspaceApiEvents.WorkspaceUpdated -= OnWorkspaceUpdated;
                this.workspaceApiEvents.WorkspaceDeleted -= OnWorkspaceDeleted;
                this.workspaceApiEvents.UserListUpdated -= OnUpdateUserList;

                this.accounts.AccountsChanged -= OnAccountsAccountsChanged;
            }

            // Call base clase disposer
            base.Dispose(disposing);

            this.disposed = true;
        }

        public IEnumerable<WorkspaceType> GetByAcl(IAcl acl)
        {
            // A null ACL gives an empty list instead of an exception.
            if (acl == null)
            {
                return new List<WorkspaceType>();
            }

            // Lazy filter over the map values, so it reflects the map at the time it is
            // enumerated.
            return this.workspaces
                .Values
                .Where(ws => ws.ID == acl.WorkspaceID);
        }

        public override void UpdateAvailableWorkspaces(global::Workspace.WorkspaceInfo workspaceInfo)
        {
            // Try get an existing instance
            if (this.workspaces.TryGetValue(workspaceInfo.Name, out WorkspaceType existingWorkspace))
            {
                // update workspace info
                if (existingWorkspace.Label != workspaceInfo.Label)
                {
                    // For an existing workspace only the label is applied; URLs and folder-sync
                    // status from workspaceInfo are not.
                    existingWorkspace.ChangeLabel(workspaceInfo.Label);
                }
            }
            else
            {
                // A new workspace from the info list becomes folder sync when IsFolderSync is set
                // and personal otherwise. Unlike the fileserver path, no ACL is created here, and
                // the Email2Folder team-member restriction starts false.
                var createDescriptor = new ClientWorkspaceCreateDescriptor
                {
                    Name = workspaceInfo.Name,
                    Label = workspaceInfo.Label,
                    StorageApiUrl = workspaceInfo.StorageApiUrl,
                    WebDAVUrl = workspaceInfo.WebDAVUrl,
                    Email2FolderOnlyAllowTeamMembers = false,
                    Acls = acls,
                    Accounts = accounts,
                    ApplicationLog = applicationLog,
                    ImportOption = VirtualDriveImportOptions.AutoDetect,
                    ImportType = workspaceInfo.IsFolderSync ? Client.Vault.Status.VaultType.EsFolderSync : Client.Vault.Status.VaultType.EsPersonal,
                    ServerHostName = workspaceInfo.StorageApiUrl.Host,
                    Settings = settings,
                    WorkspaceConnectionManager = workspaceConnectionManager,
                };

                // create a new instance
                WorkspaceType workspace = factory.CreateWorkspace(
                    Guid.NewGuid(),
                    createDescriptor);

                // A null from the factory is ignored.
                if (workspace != null)
                {
                    Add(workspace);
                }
            }
        }

        public override void UpdateAvailableWorkspaces(IEnumerable<global::Workspace.WorkspaceInfo> workspaceInfoCollection)
        {
            foreach (global::Workspace.WorkspaceInfo workspaceInfo in workspaceInfoCollection)
            {
                // Each entry is handled on its own; an exception from one stops the remaining
                // entries.
                this.UpdateAvailableWorkspaces(workspaceInfo);
            }
        }
    }

}
