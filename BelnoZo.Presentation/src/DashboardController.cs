/*
 * Connects the dashboard view to the data layer and keeps the two in step. On load it fills the
 * view with the sorted accounts and workspaces, then subscribes to the static Acl, Account,
 * Workspace, Setting and Permission factory events, to VaultManager, and to per-vault sync-problem
 * and ignore events; each event becomes calls on the view, whose workspace rows are addressed by
 * workspace Name. The controller keeps its own lists of shown accounts and shown workspaces plus a
 * per-workspace cache of ignore entries, and these decide whether a change adds, updates or
 * removes a row. User clicks from the view become workspace tasks, setting changes, new forms or
 * browser navigation. Everything attached in initialise and load is detached again in the closed
 * handler.
 */
using System;
using System.Collections.Generic;
using Client.Vault;
using ErrorHandling;
using Ignores;
using Logging;
using DaldeNor;
using BelnoZo.Branding;
using BelnoZo.Business;
using BelnoZo.Business.VirtualDrive;
using BelnoZo.Exceptions;
using BelnoZo.Presentation.FormInfo;
using Problems.Sync;
using Sync;
using Utilities;
using SyncLib.Client.Node;
using System.Linq;
using System.Net.WebSockets;
using System.Timers;
using Client.Workspace.Enums;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using Client.Vault.Dashboard;
using LogCode = ErrorHandling.LogCode;
using TimerAlias = System.Timers.Timer;
using UserIgnoreType = Ignores.UserIgnoreType;
using UnisonIgnoreType = Ignores.UnisonIgnoreType;
using IIgnores = Ignores.IIgnores;

namespace BelnoZo.Presentation
{
    ///
    /// <summary>
    /// The Dashboard controller enables the dashboard GUI to talk with the data layer and to trigger actions and events on the data layer
    /// </summary>
    ///
    public class DashboardController : BaseController<IDashboard, BelnoZo.Presentation.FormInfo.DashboardFormInfo>
    {
        /// <summary>
        /// The logger's only use in this class is the Sync Now log line.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardController));

        /// <summary>
        /// A one-shot timer that batches TimeLeft updates. initialise creates it with a 1000 ms
        /// interval and AutoReset off, AddToUpdateList starts it, and its Elapsed handler flushes
        /// the batch through UpdateTimeLeft.
        /// </summary>
        private TimerAlias _refreshTimeOut;

        /// <summary>
        /// Workspaces that currently have a row in the view. Only AddWorkspaceToDashboard adds to
        /// it, and RemoveWorkspacesFromDashboard and WorkspaceFactory_AllObjectsDeleted take
        /// entries out. Membership decides whether an update event adds a new row, refreshes an
        /// existing row or removes one.
        /// </summary>
        private List<Workspace> _lstWorkspaces;
        /// <summary>
        /// Accounts with a row in the view. load fills it sorted by email and
        /// AccountFactory_ObjectsUpdated appends to it. It decides whether the dashboard stays open
        /// (at least one logged-on entry) and which account supplies the theme.
        /// </summary>
        private List<Account> _lstAccounts;
        /// <summary>
        /// Per-workspace cache of the ignore entries already pushed to the view. The add and update
        /// handlers compare against it by pattern to choose between adding a row and only changing
        /// its active status. The remove-all handler uses it to know which patterns to take out of
        /// the view.
        /// </summary>
        private Dictionary<Workspace, List<IUserIgnore>> _dicWorkspaceIgnores;
        // Every vault with handlers attached, with its sync problem handler, so both can be removed.
        private readonly Dictionary<IDashboardVault, EventHandler<SyncProblemsEventArgs>> _dicVaultSyncProblemHandlers = new Dictionary<IDashboardVault, EventHandler<SyncProblemsEventArgs>>();
        private IAccountTask _objAccountTask;

        /// <summary>
        /// Workspaces whose TimeLeft changed since the last flush, without duplicates. Every access
        /// locks on the list itself, because the timer's Elapsed handler reads and clears it on
        /// another thread.
        /// </summary>
        private List<Workspace> _updatedWorkspaces;

        /// <summary>
        /// Constructor for the Dashboard controller
        /// </summary>
        /// <param name="pGuiInterface">
        /// Dashboard interface implemented by the GUI.
        /// </param>
        public DashboardController(IDashboard pGuiInterface) : base(pGuiInterface) { }

        /// <inheritdoc cref="BaseController"/>
        public DashboardController(IDashboard pGuiInterface, DashboardFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo) { }

        /// <inheritdoc cref="BaseController.initialise()"/>
        protected override void initialise()
        {
            // The batch list and timer are created here, before load can subscribe any workspace's
            // PropertyChanged, because AddToUpdateList uses both.
            _updatedWorkspaces = new List<Workspace>();
            _refreshTimeOut = new TimerAlias(1000);
            // With AutoReset off, each Start gives a single Elapsed, and Enabled is false again
            // once it fires. AddToUpdateList depends on this to start a fresh one-second batch
            // after each flush.
            _refreshTimeOut.AutoReset = false;
            _refreshTimeOut.Elapsed += (_refreshTimeOut_Elapsed);

            // Every view event attached below has a matching removal in _GuiInterface_closed.
            // Adding one here without removing it there keeps this controller reachable from the
            // view.
            _GuiInterface.escapePressed += (_GuiInterface_escapePressed);
            _GuiInterface.closedWithReason += (_GuiInterface_closedWithReason);
            _GuiInterface.showHideUnimportedVaultsClicked += (_GuiInterface_showHideUnimportedVaultsClicked);
            _GuiInterface.load += (_GuiInterface_load);
            _GuiInterface.workspaceOpenClicked += (_GuiInterface_workspaceOpenClicked);
            _GuiInterface.workspaceRetryClicked += (_GuiInterface_workspaceRetryClicked);
            _GuiInterface.workspaceGetHelpClicked += (_GuiInterface_workspaceGetHelpClicked);
            _GuiInterface.workspaceOpenWebInterfaceClicked += (_GuiInterface_workspaceOpenWebInterfaceClicked);
            _GuiInterface.workspaceInviteGuestsClicked += (_GuiInterface_workspaceInviteGuestsClicked);
            _GuiInterface.workspaceImportAsSyncedVaultClicked += (_GuiInterface_workspaceImportAsSyncedVaultClicked);
            _GuiInterface.workspaceImportAsWebDriveClicked += (_GuiInterface_workspaceImportAsWebDriveClicked);
            _GuiInterface.workspaceImportAsSyncedFolderClicked += (_GuiInterface_workspaceImportAsSyncedFolderClicked);
            _GuiInterface.workspaceMainImportClicked +=  (_GuiInterface_workspaceMainImportClicked);
            _GuiInterface.workspaceUsersAndPermissionsClicked += (_GuiInterface_workspaceUsersAndPermissionsClicked);
            _GuiInterface.workspaceRemoveClicked += (_GuiInterface_workspaceRemoveClicked);
            _GuiInterface.workspaceSuspendClicked += (_GuiInterface_workspaceSuspendClicked);
            // The manage-ignores event goes to the handler named for ignore files, which opens the
            // ignores form for that vault.
            _GuiInterface.workspaceManageIgnoresClicked += (_GuiInterface_workspaceIgnoreFilesClicked);
            _GuiInterface.workspaceHandleSyncProblemsClicked += (_GuiInterface_workspaceHandleSyncProblemsClicked);
            // Quota-exceeded clicks reuse the sync-problem handler, so both buttons open the same
            // sync problem form.
            _GuiInterface.workspaceHandleQuotaExceededClicked += (_GuiInterface_workspaceHandleSyncProblemsClicked);
            _GuiInterface.workspaceSyncNowClicked += (_GuiInterface_workspaceSyncNowClicked);
            _GuiInterface.workspaceConnectClicked += (_GuiInterface_workspaceConnectClicked);
            _GuiInterface.workspaceDisconnectClicked += (_GuiInterface_workspaceDisconnectClicked);
            _GuiInterface.workspaceShowActivityLogClicked += (_GuiInterface_workspaceShowActivityLogClicked);
            _GuiInterface.workspacePropertiesClicked += (_GuiInterface_workspacePropertiesClicked);
            _GuiInterface.workspaceToggleIgnoreClicked += (_GuiInterface_workspaceToggleIgnoreClicked);
            _GuiInterface.workspaceManageExternalClientAccessClicked += (_GuiInterface_workspaceManageExternalClientAccessClicked);
            _GuiInterface.accountPurchaseClicked += (_GuiInterface_accountPurchaseClicked);
            _GuiInterface.closed += (_GuiInterface_closed);
            // load replaces _lstAccounts with a new sorted list. The other two collections live
            // for the whole controller and are only changed in place.
            _lstWorkspaces = new List<Workspace>();
            _lstAccounts = new List<Account>();
            _dicWorkspaceIgnores = new Dictionary<Workspace, List<IUserIgnore>>();
            _objAccountTask = AccountTask.getInstance();
        }

        /// <summary>
        /// No SynchronizingObject is set on the timer, so System.Timers.Timer raises Elapsed on a
        /// thread-pool thread. UpdateTimeLeft therefore takes the same lock as AddToUpdateList.
        /// </summary>
        private void _refreshTimeOut_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateTimeLeft();
        }


        /// <summary>
        /// Escape counts as the user closing the form, so it runs the same close-warning check.
        /// </summary>
        private void _GuiInterface_escapePressed()
        {
            _GuiInterface_closedWithReason(CloseReason.UserClosedForm);
        }

        /// <summary>
        /// Only a user-initiated close can show the warning, and only when WarningOnDashboardClose
        /// is on and at least one account is listed. Other close reasons do nothing here.
        /// </summary>
        private void _GuiInterface_closedWithReason(CloseReason pValue)
        {
            if (pValue == CloseReason.UserClosedForm)
            {
                if (Settings.WarningOnDashboardClose && _lstAccounts.Count > 0)
                {
                    GUIManager.show(new BelnoZo.Presentation.FormInfo.CloseWarningFormInfo());
                }
            }
        }

        /// <summary>
        /// Unhooks every handler that the load handler and initialise attached, and the vault
        /// handlers. The factories and VaultManager are static and the vaults outlive the form, so
        /// handlers left attached would keep this controller alive and
        /// keep it receiving events after the form is gone. Any new subscription added in load must
        /// also be removed here.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            // AclFactory Events
            AclFactory.ObjectsUpdated         -= AclFactory_ObjectsUpdated;
            AclFactory.ObjectsDeleted         -= AclFactory_ObjectsDeleted;
            AclFactory.AllObjectsDeleted      -= AclFactory_AllObjectsDeleted;

            // AccountFactory Events
            AccountFactory.ObjectsUpdated      -= AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted      -= AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted   -= AccountFactory_AllObjectsDeleted;

            // WorkspaceFactory Events
            WorkspaceFactory.WorkspaceLabelChanged -= WorkspaceFactory_WorkspaceLabelChanged;
            WorkspaceFactory.ObjectsUpdated        -= WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.ObjectsDeleted        -= WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.AllObjectsDeleted     -= WorkspaceFactory_AllObjectsDeleted;

            // Vault Events
            VaultManager.VaultAdded -= VaultManager_VaultAdded;
            // The dictionary is the only record of which vaults were wired. For each entry, the
            // stored sync-problem lambda and the three shared ignore handlers are removed before
            // the entry is dropped.
            foreach (var vaultHandler in _dicVaultSyncProblemHandlers)
            {
                vaultHandler.Key.SyncProblems.NotifyRemainingSyncProblems -= vaultHandler.Value;
                vaultHandler.Key.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
                vaultHandler.Key.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
                vaultHandler.Key.Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdate;
            }
            // After this, a new load starts with no tracked vaults. AttachVaultEventHandlers then
            // records each vault again.
            _dicVaultSyncProblemHandlers.Clear();

            // SettingFactory Events
            SettingFactory.ObjectsUpdated      -= SettingFactory_ObjectsUpdated;
            SettingFactory.ObjectsDeleted      -= SettingFactory_ObjectsDeleted;
            SettingFactory.AllObjectsDeleted   -= SettingFactory_AllObjectsDeleted;

            // PermissionFactory Events
            PermissionFactory.ObjectsUpdated   -= PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted   -= PermissionFactory_ObjectsDeleted;
            PermissionFactory.AllObjectsDeleted -= PermissionFactory_AllObjectsDeleted;

            // Removing a delegate that is not attached has no effect in C#, so removing load here
            // is harmless even though load already removed itself when it ran.
            _GuiInterface.escapePressed                              -= _GuiInterface_escapePressed;
            _GuiInterface.closedWithReason                           -=_GuiInterface_closedWithReason;
            _GuiInterface.load                                       -=_GuiInterface_load;
            _GuiInterface.showHideUnimportedVaultsClicked            -= _GuiInterface_showHideUnimportedVaultsClicked;
            _GuiInterface.workspaceOpenClicked                       -= _GuiInterface_workspaceOpenClicked;
            _GuiInterface.workspaceRetryClicked                      -= _GuiInterface_workspaceRetryClicked;
            _GuiInterface.workspaceGetHelpClicked                    -= _GuiInterface_workspaceGetHelpClicked;
            _GuiInterface.workspaceOpenWebInterfaceClicked           -= _GuiInterface_workspaceOpenWebInterfaceClicked;
            _GuiInterface.workspaceInviteGuestsClicked               -= _GuiInterface_workspaceInviteGuestsClicked;
            _GuiInterface.workspaceImportAsSyncedVaultClicked        -= _GuiInterface_workspaceImportAsSyncedVaultClicked;
            _GuiInterface.workspaceImportAsWebDriveClicked           -= _GuiInterface_workspaceImportAsWebDriveClicked;
            _GuiInterface.workspaceImportAsSyncedFolderClicked       -= _GuiInterface_workspaceImportAsSyncedFolderClicked;
            _GuiInterface.workspaceMainImportClicked                 -= _GuiInterface_workspaceMainImportClicked;
            _GuiInterface.workspaceUsersAndPermissionsClicked        -= _GuiInterface_workspaceUsersAndPermissionsClicked;
            _GuiInterface.workspaceRemoveClicked                     -= _GuiInterface_workspaceRemoveClicked;
            _GuiInterface.workspaceSuspendClicked                    -= _GuiInterface_workspaceSuspendClicked;
            _GuiInterface.workspaceManageIgnoresClicked              -= _GuiInterface_workspaceIgnoreFilesClicked;
            _GuiInterface.workspaceHandleSyncProblemsClicked         -= _GuiInterface_workspaceHandleSyncProblemsClicked;
            _GuiInterface.workspaceSyncNowClicked                    -= _GuiInterface_workspaceSyncNowClicked;
            _GuiInterface.workspaceConnectClicked                    -= _GuiInterface_workspaceConnectClicked;
            _GuiInterface.workspaceDisconnectClicked                 -= _GuiInterface_workspaceDisconnectClicked;
            _GuiInterface.workspaceShowActivityLogClicked            -= _GuiInterface_workspaceShowActivityLogClicked;
            _GuiInterface.workspacePropertiesClicked                 -= _GuiInterface_workspacePropertiesClicked;
            _GuiInterface.workspaceToggleIgnoreClicked               -= _GuiInterface_workspaceToggleIgnoreClicked;
            _GuiInterface.workspaceManageExternalClientAccessClicked -= _GuiInterface_workspaceManageExternalClientAccessClicked;
            _GuiInterface.accountPurchaseClicked                     -= _GuiInterface_accountPurchaseClicked;
            // The closed handler removes itself last, after all other teardown is done.
            _GuiInterface.closed                                     -= _GuiInterface_closed;
        }

        #region AclFactory Events

        /// <summary>
        /// When every ACL disappears there is nothing left to show, so the dashboard closes without
        /// updating any rows.
        /// </summary>
        private void AclFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Recomputes the import row, maps each deleted ACL to its workspace and feeds those
        /// workspaces through the update path. That path removes rows whose workspace no longer has
        /// an ACL for a logged-on account.
        /// </summary>
        private void AclFactory_ObjectsDeleted(List<Acl> arrObjects)
        {
            _GuiInterface.SetImportRowVisable(GetActivationEnabled());
            List<Workspace> lstWorkspaceToUpdate = new List<Workspace>();
            foreach (Acl objAcl in arrObjects)
            {
                // getByAcl returns null when the workspace itself is gone. Those ACLs are skipped,
                // which leaves the row removal to WorkspaceFactory_ObjectsDeleted.
                Workspace objWorkspace = WorkspaceFactory.getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    lstWorkspaceToUpdate.Add(objWorkspace);
                }
            }
            WorkspaceFactory_ObjectsUpdated(lstWorkspaceToUpdate); // we directly call the workspace updated method because we need to handle the newly removed accounts aswell
        }

        /// <summary>
        /// Same route as deletion. A new ACL for a workspace that has no row lets the update path
        /// add that row, subject to the unimported-vaults setting.
        /// </summary>
        private void AclFactory_ObjectsUpdated(List<Acl> arrObjects)
        {
            _GuiInterface.SetImportRowVisable(GetActivationEnabled());
            List<Workspace> lstWorkspaceToUpdate = new List<Workspace>();
            foreach (Acl objAcl in arrObjects)
            {
                Workspace objWorkspace = WorkspaceFactory.getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    lstWorkspaceToUpdate.Add(objWorkspace);
                }
            }
            WorkspaceFactory_ObjectsUpdated(lstWorkspaceToUpdate); // we directly call the workspace updated method because we need to handle the newly removed accounts aswell
        }

        /// <summary>
        /// Returns true as soon as one workspace has a Pending or Accepted ACL for a logged-on
        /// account. It returns false when DriveMappingBlocksFileserverOperations is set, when there
        /// are no workspaces, or when none matches. Example: with three workspaces where only the
        /// second has one Pending ACL, the loop stops at index 1 and returns true.
        /// </summary>
        private bool GetActivationEnabled()
        {
            if (Settings.DriveMappingBlocksFileserverOperations)
                return false;

            var allWorkspaces = WorkspaceFactory.GetAll();
            bool hasRelevantAcls = false;

            for (int i = 0; i < allWorkspaces.Count; i++)
            {
                // A throw while checking one workspace is reported and the loop moves on, so that
                // workspace simply counts as having no relevant ACL.
                try
                {
                    Workspace objW = allWorkspaces[i];
                    if (AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Pending, objW).Count > 0 ||
                        AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Accepted, objW).Count > 0)
                    {
                        hasRelevantAcls = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.UNEXPECTED_ERROR, "Exception in MainMenuController when looking over a collection of Workspaces.", ex);
                }
            }

            return hasRelevantAcls;
        }

        /// <summary>
        /// Uses the same rules as AddWorkspaceToDashboard. Share access needs any logged-on account
        /// with invite permission. Rename access needs EnableWorkspaceRename on and a logged-on
        /// account with rename permission. The result goes to an existing row, addressed by Name.
        /// </summary>
        private void SetWorkspaceAccess(Workspace objWorkspace)
        {
            Account accountWithInvitePermissions = AccountFactory.getLoggedOnWithInvitePermissionsForWorkspace(objWorkspace);
            bool hasShareAccess = false;
            if (accountWithInvitePermissions != null)
                hasShareAccess = true;

            bool hasRenameAccess = false;
            Account _accountWithRenamePermissions;
            if (Settings.EnableWorkspaceRename)
            {
                _accountWithRenamePermissions = AccountFactory.getLoggedOnWithRenamePermissionsForWorkspace(objWorkspace);
                if (_accountWithRenamePermissions != null)
                {
                    hasRenameAccess = true;
                }
            }
            _GuiInterface.SetWorkspaceAccess(objWorkspace.Name, hasShareAccess, hasRenameAccess);
        }


        #endregion

        #region Helpers


        /// <summary>
        /// Only SYNCED_FOLDER and WEB_DRIVE have their own GUI value. Every other option falls
        /// through to SyncedVault.
        /// </summary>
        private GUIImportType GetGUIImportType(VirtualDriveImportOptions pvDriveType)
        {
            switch (pvDriveType)
            {
                case VirtualDriveImportOptions.SYNCED_FOLDER:
                    return GUIImportType.SyncedFolder;
                case VirtualDriveImportOptions.WEB_DRIVE:
                    return GUIImportType.WebDrive;
                default:
                    return GUIImportType.SyncedVault;
            }
        }

        /// <summary>
        /// DELETED is shown as Suspended, and any state not listed is shown as None.
        /// </summary>
        private GUISyncState GetGUISyncStatus(SyncState pSyncStatus)
        {
            switch (pSyncStatus)
            {
                case SyncState.ACTION_REQUIRED:   return GUISyncState.ActionRequired;
                case SyncState.CONNECTED:    return GUISyncState.Connected;
                case SyncState.CONNECTING:    return GUISyncState.Connecting;
                case SyncState.DELETED:    return GUISyncState.Suspended;
                case SyncState.DISCONNECTED:    return GUISyncState.Disconnected;
                case SyncState.DISCONNECTING:    return GUISyncState.Disconnecting;
                case SyncState.INDEXING_CLIENT_START:    return GUISyncState.StartingUp;
                case SyncState.INDEXING_COMPLETE:    return GUISyncState.IndexingComplete;
                case SyncState.LOCAL_DISK_QUOTA_EXCEEDED:    return GUISyncState.LocalDiskQuotaExceeded;
                case SyncState.REMOTE_DISK_QUOTA_EXCEEDED:    return GUISyncState.RemoteDiskQuotaExceeded;
                case SyncState.SHUTTING_DOWN:    return GUISyncState.ShuttingDown;
                case SyncState.SYNCHRONIZING:    return GUISyncState.Synchronizing;
                case SyncState.UP_TO_DATE:    return GUISyncState.UpToDate;
                default:    return GUISyncState.None;
            }
        }

        /// <summary>
        /// Unmounted and any unlisted drive state both map to NotInitialized.
        /// </summary>
        private GUIWorkspaceInitializeState GetGUIWorkspaceInitializeStatus(Workspace objWorkspace)
        {
            switch (objWorkspace.Status)
            {
                case DriveState.Locked:
                    return GUIWorkspaceInitializeState.Locked;
                case DriveState.Mounted:
                    return GUIWorkspaceInitializeState.Initialized;
                case DriveState.MountFailed:
                    return GUIWorkspaceInitializeState.InitializationFailed;
                case DriveState.Unmounted:
                default:
                    return GUIWorkspaceInitializeState.NotInitialized;
            }
        }

        /// <summary>
        /// Unmounted, locked or failed workspaces show the "--" placeholder. A mounted workspace
        /// shows its local replica's CurrentPath.
        /// </summary>
        private string GetWorkspaceDriveLetter(Workspace pWorkspace)
        {
            if (pWorkspace.Status != DriveState.Mounted)
            {
                return "--";
            }

            var objLR = LocalReplicaFactory.getByWorkspace(pWorkspace);

            return objLR.CurrentPath;
        }

        /// <summary>
        /// Prefers a logged-on account with write access and falls back to the logged-on account
        /// with the highest permissions. It returns an empty string when neither exists.
        /// </summary>
        private string GetWorkspaceOwnerEmail(Workspace pWorkspace)
        {
            Account objAcc = AccountFactory.getLoggedOnWithWriteAccessForWorkspace(pWorkspace);
            if (objAcc == null)
            {
                objAcc = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWorkspace);
            }

            string strEmail = "";
            if (objAcc != null)
            {
                strEmail = objAcc.Email;
            }

            return strEmail;
        }


        /// <summary>
        /// Starts from NotLoggedOn, so LoggedOff and any status not listed both show as not logged
        /// on. Only LoginFailed becomes CredentialError.
        /// </summary>
        private GUILogonState GetGUILogonStatus(Account objAccount)
        {
            GUILogonState guiLogonStatus = GUILogonState.NotLoggedOn;
            switch (objAccount.LogonStatus)
            {
                case LogonStatus.LoggedOn:
                    guiLogonStatus = GUILogonState.LoggedOn; break;
                case LogonStatus.LoggedOff:
                    guiLogonStatus = GUILogonState.NotLoggedOn; break;
                case LogonStatus.LoginFailed:
                    guiLogonStatus = GUILogonState.CredentialError; break;
            }

            return guiLogonStatus;
        }

        #endregion

        #region AccountFactory Events

        /// <summary>
        /// Removes the row of every listed account, empties the list and then closes the view.
        /// </summary>
        private void AccountFactory_AllObjectsDeleted()
        {
            // by now all accounts are removed so remove all of them form the GUI, only if the accounts are not already removed of course
            foreach (Account objAccount in _lstAccounts)
            {
                _GuiInterface.RemoveAccount(objAccount.Email);
            }
            _lstAccounts.Clear();

            // all accounts are removed so no sense in staying open, so close
            _GuiInterface.Close();
        }

        /// <summary>
        /// Drops each deleted account's row and list entry, then closes unless a remaining listed
        /// account is logged on. Example: with A logged on and B logged off, deleting A leaves only
        /// B, which is not logged on, so the dashboard closes and the steps below are skipped.
        /// </summary>
        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            foreach (Account objAccount in arrObjects)
            {
                _GuiInterface.RemoveAccount(objAccount.Email);
                _lstAccounts.Remove(objAccount);
            }

            // even though we've removed some accounts, there could be accounts left so
            // only close the dashboard when we have no logged on account, even the ones that were not logged on won't have been added to the dasboard anyway.
            bool bLoggedOnAccountFound = false;
            foreach (Account objAccount in _lstAccounts)
            {
                if (objAccount.LogonStatus == LogonStatus.LoggedOn)
                {
                    bLoggedOnAccountFound = true;
                    break;
                }
            }

            if (bLoggedOnAccountFound == false)
            {
                _GuiInterface.Close();
                return;
            }

            // These steps run only when the dashboard stays open. The theme is recomputed because
            // the first logged-on account may have changed, and the shown workspaces go through
            // the update path again.
            _GuiInterface.SetImportRowVisable(GetActivationEnabled());
            setTheme();
            // We need to update the workspaces aswell because some workspaces might become 'in use' if one of the accounts has been removed.
            WorkspaceFactory_ObjectsUpdated(_lstWorkspaces);
        }

        /// <summary>
        /// A known account gets its logon status and trial info refreshed, and an unknown one gets
        /// a new row and list entry. Afterwards the dashboard closes if no listed account is logged
        /// on; otherwise it refreshes the theme, every workspace from the factory, and the import
        /// row.
        /// </summary>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            foreach (Account objAccount in arrObjects)
            {
                if (!_lstAccounts.Contains(objAccount))
                {
                    // The last argument shows the purchase option only for trial accounts, when
                    // purchasing is not hidden and a buy URL is configured.
                    _GuiInterface.AddAccount(
                        objAccount.Email,
                        GetGUILogonStatus(objAccount),
                        (bool)objAccount.Trial,
                        (DateTime)objAccount.TrialExpiryDate,
                        (int)objAccount.TrialDaysLeft,
                        (objAccount.Trial && !Settings.HidePurchase && !string.IsNullOrEmpty(Settings.BuyWorkspaceUrl)));
                    _lstAccounts.Add(objAccount);
                }
                else
                {
                    // An existing account row is addressed by email, so the email is what ties the
                    // list entry to the view row.
                    _GuiInterface.SetAccountLogonStatus(objAccount.Email, GetGUILogonStatus(objAccount));
                    _GuiInterface.SetTrialInfo(
                        objAccount.Email,
                        objAccount.Trial,
                        objAccount.TrialExpiryDate,
                        objAccount.TrialDaysLeft,
                        (objAccount.Trial && !Settings.HidePurchase && !string.IsNullOrEmpty(Settings.BuyWorkspaceUrl)));
                }
            }

            // now check if any logged on accounts are left, if not,
            // close the dashboard.
            // NOTE: that logged off accounts don't count.
            bool bLoggedOnAccountFound = false;
            // This check runs after the loop above, so an account that just logged on, or was just
            // added, keeps the dashboard open.
            foreach (Account objAccount in _lstAccounts)
            {
                if (objAccount.LogonStatus == LogonStatus.LoggedOn)
                {
                    bLoggedOnAccountFound = true;
                    break;
                }
            }

            if (bLoggedOnAccountFound == false)
            {
                _GuiInterface.Close();
                return;
            }

            // setTheme reads _lstAccounts, which the loop above has just updated.
            setTheme();

            // we need to trigger a workspaceUpdated event here because when a account logs on or off the state of the vaults could be affected
            WorkspaceFactory_ObjectsUpdated(WorkspaceFactory.GetAll());
            _GuiInterface.SetImportRowVisable(GetActivationEnabled());
        }
        #endregion

        #region WorkspaceFactory Events
        /// <summary>
        /// Only the new label reaches the view, and the row is found by vault name. The old label
        /// is not used.
        /// </summary>
        private void WorkspaceFactory_WorkspaceLabelChanged(string pOldLabel, string pNewLabel, string vaultName)
        {
            _GuiInterface.SetWorkspaceLabel(vaultName, pNewLabel);
        }

        private void WorkspaceFactory_AllObjectsDeleted()
        {
            // A copy is passed because RemoveWorkspacesFromDashboard removes entries from
            // _lstWorkspaces while it iterates its argument. Iterating _lstWorkspaces itself would
            // make the enumerator throw InvalidOperationException.
            RemoveWorkspacesFromDashboard(new List<Workspace>(_lstWorkspaces));
            _lstWorkspaces.Clear();
            // Clears the whole ignore cache, including entries for workspaces that had no row.
            _dicWorkspaceIgnores.Clear();
        }

        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            // Every deleted workspace's name is sent to the view in one call, whether or not it
            // had a row.
            RemoveWorkspacesFromDashboard(arrObjects);
        }

        /// <summary>
        /// Reconciles rows with the given workspaces. A workspace with an ACL for a logged-on
        /// account is added when it is new and visible, marked for removal when it is shown but
        /// unmounted while unimported vaults are hidden, and otherwise refreshed. A shown workspace
        /// without such an ACL is marked for removal. Removals are done after the loop because
        /// arrObjects can be _lstWorkspaces itself, as in AccountFactory_ObjectsDeleted, and
        /// changing it during the loop would throw.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            List<Workspace> lstToRemove = new List<Workspace>();

            foreach (Workspace objWorkspace in arrObjects)
            {
                // The match is on WorkspaceID only. An ACL for the workspace from any logged-on
                // account is enough to keep or add the row.
                if (AclFactory.getAclsForLoggedOnAccounts().Any(objA => objWorkspace.ID == objA.WorkspaceID))
                {
                    if (!_lstWorkspaces.Contains(objWorkspace))
                    {
                        // add the workspace to the GUI if it is a new one and (we have isn't a hidden type or the settings is set to show hidden types)
                        if (objWorkspace.Status != DriveState.Unmounted || Settings.ShowUnimportedVaults)
                        {
                            // A new workspace gets a row only when it is mounted or in another
                            // non-Unmounted state, or when unimported vaults are shown.
                            AddWorkspaceToDashboard(objWorkspace);
                        }
                    }
                    else
                    {
                        //if the settings for showing non-imported vaults is false and the vault is the non-import type then mark it for removal from the list
                        if (objWorkspace.Status == DriveState.Unmounted && !Settings.ShowUnimportedVaults)
                        {
                            // Marked now, removed after the loop.
                            lstToRemove.Add(objWorkspace);
                        }
                        else
                        {
                            // if the workspace wasn't new we need to update some values
                            _GuiInterface.SetWorkspaceDriveLetter(objWorkspace.Name, GetWorkspaceDriveLetter(objWorkspace));
                            // A row that already exists gets every field refreshed from the
                            // current workspace object, not only the field that changed.
                            _GuiInterface.SetWorkspaceInitializeStatus(objWorkspace.Name, GetGUIWorkspaceInitializeStatus(objWorkspace));
                            _GuiInterface.SetWorkspaceLastUpdateDStamp(objWorkspace.Name, objWorkspace.LastUpdateDstamp);
                            _GuiInterface.SetWorkspaceOwner(objWorkspace.Name, GetWorkspaceOwnerEmail(objWorkspace));
                            _GuiInterface.SetWorkspaceSyncStatus(objWorkspace.Name, GetGUISyncStatus(objWorkspace.SyncStatus));
                            SetMainImportDescription();
                            SetWorkspaceAccess(objWorkspace);
                            // No import type is pushed when the workspace has no local replica.
                            var objLocalReplica = LocalReplicaFactory.getByWorkspace(objWorkspace);

                            // Without a local replica the row keeps whatever import type it
                            // already had.
                            if (objLocalReplica != null)
                            {
                                _GuiInterface.SetWorkspaceImportType(objWorkspace.Name, GetGUIImportType(objLocalReplica.Type));
                            }
                        }
                    }
                }
                else
                {
                    // vaults we sync but don't have anymore are removed.
                    if (_lstWorkspaces.Contains(objWorkspace))
                    {
                        // This workspace has a row but no longer has an ACL for any logged-on
                        // account.
                        lstToRemove.Add(objWorkspace);
                    }
                }
            }

            // remove vaults that are no longer accessible
            RemoveWorkspacesFromDashboard(lstToRemove);
        }

        /// <summary>
        /// For each workspace, removes it from the shown list, drops its ignore cache entry and
        /// unsubscribes its PropertyChanged, so later TimeLeft or Progress changes stop reaching
        /// the view. The view then gets a single call with all the names.
        /// </summary>
        private void RemoveWorkspacesFromDashboard(List<Workspace> pWorkspaces)
        {
            List<string> lstWorkspaceNames = new List<string>();

            foreach (Workspace objW in pWorkspaces)
            {
                lstWorkspaceNames.Add(objW.Name);
                _lstWorkspaces.Remove(objW);
                if (_dicWorkspaceIgnores.ContainsKey(objW))
                {
                    _dicWorkspaceIgnores.Remove(objW);
                }
                objW.PropertyChanged -= objWorkspace_PropertyChanged;
            }

            // An empty input leads to no call on the view.
            if (lstWorkspaceNames.Count() > 0)
            {
                _GuiInterface.RemoveWorkspaces(lstWorkspaceNames);
            }
        }

        /// <summary>
        /// Does nothing for a workspace that already has a row. Otherwise it collects the display
        /// values and the vault's sync-problem flag and ignores, adds the row, records it, seeds
        /// the ignore rows, subscribes PropertyChanged and finally asks the vault's ignores for a
        /// notification.
        /// </summary>
        private void AddWorkspaceToDashboard(Workspace objWorkspace)
        {
            if (_lstWorkspaces.Contains(objWorkspace))
                return;
            string strDriveLetter = GetWorkspaceDriveLetter(objWorkspace);
            String strOwner = GetWorkspaceOwnerEmail(objWorkspace);
            Account accountWithInvitePermissions = AccountFactory.getLoggedOnWithInvitePermissionsForWorkspace(objWorkspace);
            bool hasShareAccess = false;
            if (accountWithInvitePermissions != null)
                hasShareAccess = true;

            bool hasRenameAccess = false;
            Account _accountWithRenamePermissions;
            if (Settings.EnableWorkspaceRename)
            {
                _accountWithRenamePermissions = AccountFactory.getLoggedOnWithRenamePermissionsForWorkspace(objWorkspace);
                if (_accountWithRenamePermissions != null)
                {
                    hasRenameAccess = true;
                }
            }


            LocalReplica objLocalRepplica = LocalReplicaFactory.getByWorkspace(objWorkspace);

            bool hasSyncProblems = false;
            List<IUserIgnore> lstUserIgnores = new List<IUserIgnore>();

            // If looking up the vault or reading it throws, the exception is swallowed. The row is
            // then still added, without the sync-problem flag and with no ignores, and the vault
            // handlers are not attached here; the VaultManager_VaultAdded summary describes how a
            // vault that loads later fills these in.
            try
            {
                var objVault = VaultManager.GetVault(objWorkspace.Name);
                hasSyncProblems = objVault.SyncProblems.GetAll().Any();
                lstUserIgnores = objVault.Ignores.GetUserIgnores().ToList();
                AttachVaultEventHandlers(objVault);
            }
            catch (Exception)
            {
            }

            // With no local replica the import type shows as SyncedVault. The second-to-last
            // argument is false only when the replica is a synced folder.
            _GuiInterface.AddWorkspace(
                strOwner,
                objWorkspace.Label,
                objWorkspace.Name,
                strDriveLetter,
                objLocalRepplica != null ? GetGUIImportType(objLocalRepplica.Type) : GUIImportType.SyncedVault,
                GetGUISyncStatus(objWorkspace.SyncStatus),
                objWorkspace.LastUpdateDstamp,
                objWorkspace.Progress,
                objWorkspace.TimeLeft,
                GetGUIWorkspaceInitializeStatus(objWorkspace),
                hasShareAccess,
                Settings.EnableManageExternalClientAccess,
                hasRenameAccess,
                objLocalRepplica == null || objLocalRepplica.Type != VirtualDriveImportOptions.SYNCED_FOLDER,
                hasSyncProblems);

            // The list entry is added after the row exists, so a row shows as present only once
            // the view has it.
            _lstWorkspaces.Add(objWorkspace);

            // Ignore rows are added after the workspace row they belong to. SetNewVaultIgnores
            // skips a workspace that already has a cache entry.
            SetNewVaultIgnores(objWorkspace, lstUserIgnores);

            // Paired with the unsubscribe in RemoveWorkspacesFromDashboard.
            objWorkspace.PropertyChanged += objWorkspace_PropertyChanged;

            // Runs last, when the row, the ignore cache and the handlers are all in place.
            // Exceptions are swallowed, as in the lookup above.
            try
            {
                var vault = VaultManager.GetVault(objWorkspace.Name);
                vault.Ignores.ForceNotification();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handlers are removed and then added again, which keeps one subscription per vault even
        /// when this runs twice. The sync problem lambda is a new delegate on each call, so it is
        /// kept per vault to be removed again, here and when the form closes.
        /// </summary>
        private void AttachVaultEventHandlers(IDashboardVault pVault)
        {
            if (_dicVaultSyncProblemHandlers.TryGetValue(pVault, out EventHandler<SyncProblemsEventArgs> attachedHandler))
                pVault.SyncProblems.NotifyRemainingSyncProblems -= attachedHandler;
            // Removing a handler that was never attached has no effect, so on the first call for a
            // vault these lines change nothing.
            pVault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            pVault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
            pVault.Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdate;

            // The lambda captures pVault because the handler needs to know which vault's row to
            // update. It is stored and subscribed as the same instance, replacing any earlier
            // entry for this vault, and the stored instance is what closing later removes.
            pVault.SyncProblems.NotifyRemainingSyncProblems += _dicVaultSyncProblemHandlers[pVault] = (o, args) => SyncProblems_NotifyRemainingSyncProblems(pVault, args);
            pVault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
            pVault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
            pVault.Ignores.UserIgnoresUpdated += Ignores_UserIgnoresUpdate;
        }

        /// <summary>
        /// Acts only the first time a workspace is seen. Later calls for a cached workspace change
        /// nothing, even with different patterns. The cache keeps the list instance it is given,
        /// and the add, update and remove handlers then change that list in place.
        /// </summary>
        private void SetNewVaultIgnores(Workspace pWorkspace, List<IUserIgnore> pUserIgnores)
        {
            if (!_dicWorkspaceIgnores.ContainsKey(pWorkspace))
            {
                //Add the user ignore items
                foreach (IUserIgnore userIgnoreItem in pUserIgnores)
                {
                    _GuiInterface.AddIgnoreFile(userIgnoreItem.Pattern, userIgnoreItem.Active, pWorkspace.Name);
                }

                //Add them to dictionary to save an extra call for some more information
                _dicWorkspaceIgnores.Add(pWorkspace, pUserIgnores);
            }
        }

        #endregion

        #region RefreshTimeOut

        /// <summary>
        /// Pushes each batched workspace's TimeLeft as it is at flush time, which is the latest
        /// value, and clears the batch under the same lock so no change is lost between the two
        /// steps.
        /// </summary>
        private void UpdateTimeLeft()
        {
            lock (_updatedWorkspaces)
            {
                foreach (Workspace objWorkspace in _updatedWorkspaces)
                {
                    _GuiInterface.SetWorkspaceTimeLeft(objWorkspace.Name, objWorkspace.TimeLeft);
                }
                _updatedWorkspaces.Clear();
            }
        }

        /// <summary>
        /// Adds the workspace to the batch once and starts the timer if it is idle. Example:
        /// TimeLeft changes for vault A at 0, 300 and 900 ms give one entry, the timer started at 0
        /// fires near 1000 ms and pushes the 900 ms value, and a change at 1100 ms starts a new
        /// batch.
        /// </summary>
        private void AddToUpdateList(Workspace workspace)
        {
            lock (_updatedWorkspaces)
            {
                if (!_updatedWorkspaces.Contains(workspace))
                {
                    _updatedWorkspaces.Add(workspace);
                }
                if (!_refreshTimeOut.Enabled)
                {
                    _refreshTimeOut.Start();
                }
            }
        }

        #endregion

        #region Workspace events

        /// <summary>
        /// TimeLeft changes are batched through the timer, while Progress changes go to the view at
        /// once. Other property names are ignored.
        /// </summary>
        private void objWorkspace_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Workspace objWorkspace = sender as Workspace;
            switch (e.PropertyName)
            {
                case "TimeLeft":
                    AddToUpdateList(objWorkspace);
                    break;
                case "Progress":
                    _GuiInterface.SetWorkspaceSyncProgress(objWorkspace.Name, objWorkspace.Progress);
                    break;
            }
        }
        #endregion

        #region VaultManager Events
        /// <summary>
        /// A vault that loads after its row already exists sets the problem flags, seeds the
        /// ignores and attaches its handlers here. It shows quota exceeded only when one of its
        /// sync problems has the QuotaExceeded error (a quota refusal, 007 SyncHandler).
        /// </summary>
        private void VaultManager_VaultAdded(object sender, DashboardVaultEventArgs e)
        {
            _GuiInterface.SetWorkspaceHasSyncProblems(e.Vault.WorkspaceName, e.Vault.SyncProblems.GetAll().Any());
            _GuiInterface.SetWorkspaceHasQuotaExceeded(e.Vault.WorkspaceName, e.Vault.SyncProblems.GetAll().Any(x => x.SyncError == SyncError.QuotaExceeded));

            // getByName can return null for a vault whose workspace the factory does not know.
            // Ignore seeding is then skipped, but the handlers are still attached below.
            var workspace = WorkspaceFactory.getByName(e.Vault.WorkspaceName);
            if(workspace != null)
                SetNewVaultIgnores(workspace, e.Vault.Ignores.GetUserIgnores().ToList());

            AttachVaultEventHandlers(e.Vault);
        }
        #endregion

        #region SyncProblem events
        /// <summary>
        /// Both flags are recomputed from the full remaining list on each notification, so an empty
        /// list clears both the sync-problem and the quota-exceeded flag.
        /// </summary>
        private void SyncProblems_NotifyRemainingSyncProblems(IClientVault pVault, SyncProblemsEventArgs e)
        {
            _GuiInterface.SetWorkspaceHasSyncProblems(pVault.WorkspaceName, e.SyncProblems.Any());
            _GuiInterface.SetWorkspaceHasQuotaExceeded(pVault.WorkspaceName, e.SyncProblems.Any(x => x.SyncError == SyncError.QuotaExceeded));
        }
        #endregion

        #region IgnoreFiles (Changed)

        /// <summary>
        /// If the vault still has any user ignore patterns, only the reported entries are removed.
        /// If it has none left, every cached pattern for the workspace is removed, whatever the
        /// event listed.
        /// </summary>
        private void Ignores_UserIgnoresRemoved(object sender, UserIgnoresEventArgs e)
        {
            var objIgnores = sender as IIgnores;
            if (objIgnores.GetUserIgnorePatterns().Any())
            {
                VaultUserIgnoresRemoved(objIgnores.WorkspaceName, e.UserIgnores);
            }
            else
            {
                AllVaultUserIgnoresRemoved(objIgnores.WorkspaceName);
            }
        }

        /// <summary>
        /// Active entries are handled like additions: a new pattern gets a row and a cache entry,
        /// and a known pattern gets its active status set. Inactive entries of type ByUser only
        /// have their status set and are never added to the view or the cache, so they stay visible
        /// but inactive.
        /// </summary>
        private void Ignores_UserIgnoresUpdate(object sender, UserIgnoresEventArgs e)
        {
            var objIgnores = sender as IIgnores;

            Workspace objWorkspace = WorkspaceFactory.getByName(objIgnores.WorkspaceName);

            var userIgnoresActive = e.UserIgnores.Where(i => i.Active).ToList();
            var userIgnoresNonActive = e.UserIgnores.Where(i => !i.Active).ToList();

            foreach (IUserIgnore objUserIgnore in userIgnoresActive)
            {
                if (!_dicWorkspaceIgnores.ContainsKey(objWorkspace))
                {
                    _dicWorkspaceIgnores.Add(objWorkspace, new List<IUserIgnore>());
                }

                List<IUserIgnore> lstIgnoresFromCollection = _dicWorkspaceIgnores[objWorkspace];
                int iIgnoreCollectionCount = lstIgnoresFromCollection.Count;
                //Check if the value is the same, if so then it is not a new one so skip it
                bool bIgnoreIsEqual = false;
                // Patterns are compared with string ==, which is ordinal and case-sensitive. So
                // "*.tmp" and "*.TMP" become two separate rows.
                for (int i = 0; i < iIgnoreCollectionCount; i++)
                {
                    if (lstIgnoresFromCollection[i].Pattern == objUserIgnore.Pattern)
                    {
                        bIgnoreIsEqual = true;
                        break;
                    }
                }

                if (!bIgnoreIsEqual)
                {
                    _GuiInterface.AddIgnoreFile(objUserIgnore.Pattern, objUserIgnore.Active, objWorkspace.Name);

                    _dicWorkspaceIgnores[objWorkspace].Add(objUserIgnore);
                }
                else
                {
                    _GuiInterface.SetIgnoreActiveStatus(objUserIgnore.Pattern, objUserIgnore.Active, objWorkspace.Name);
                }

            }

            //Set not active but they are visible
            if (objWorkspace != null)
            {
                foreach (var objUserIgnore in userIgnoresNonActive)
                {
                    if (objUserIgnore.UserIgnoreType == UserIgnoreType.ByUser)
                        _GuiInterface.SetIgnoreActiveStatus(objUserIgnore.Pattern, objUserIgnore.Active, objWorkspace.Name);
                }
            }
        }

        /// <summary>
        /// Finds the cached workspace by name. It removes each cached pattern's row, then empties
        /// the list but keeps the key, so later additions go into the same list. A name that is not
        /// in the cache does nothing.
        /// </summary>
        private void AllVaultUserIgnoresRemoved(String pWorkspaceName)
        {
            Workspace objWorkspace = _dicWorkspaceIgnores.Keys.FirstOrDefault(w => w.Name == pWorkspaceName);

            if (objWorkspace != null)
            {
                int iArrLenght = _dicWorkspaceIgnores[objWorkspace].Count;
                for (int i = 0; i < iArrLenght; i++)
                {
                    _GuiInterface.RemoveIgnoreFile(_dicWorkspaceIgnores[objWorkspace][i].Pattern, objWorkspace.Name);
                }

                _dicWorkspaceIgnores[objWorkspace].Clear();
            }
        }

        /// <summary>
        /// Only ByUser entries are removed, from both the view and the cache. A name that is not in
        /// the cache does nothing.
        /// </summary>
        private void VaultUserIgnoresRemoved(String pWorkspaceName, List<IUserIgnore> pRemovedUserIgnores)
        {
            Workspace objWorkspace = _dicWorkspaceIgnores.Keys.FirstOrDefault(w => w.Name == pWorkspaceName);

            //Remove the ignores from dashboard if an active ignore.
            if (objWorkspace != null)
            {
                // Other ignore types should not be in the collection of _dicWorkspaceIgnores and therefor not to be removed
                foreach (IUserIgnore objUserIgnore in pRemovedUserIgnores)
                {
                    if (objUserIgnore.UserIgnoreType == UserIgnoreType.ByUser)
                    {
                        _GuiInterface.RemoveIgnoreFile(objUserIgnore.Pattern, objWorkspace.Name);
                        _dicWorkspaceIgnores[objWorkspace].Remove(objUserIgnore);
                    }
                }
            }
        }

        /// <summary>
        /// Every reported entry is handled, whatever its type or active state. A new pattern adds a
        /// row and a cache entry, and an existing pattern only has its active status updated. The
        /// workspace's cache list is created on first use.
        /// </summary>
        private void Ignores_UserIgnoresAdded(object sender, UserIgnoresEventArgs e)
        {
            var objIgnores = sender as IIgnores;
            Workspace objWorkspace = WorkspaceFactory.getByName(objIgnores.WorkspaceName);

            foreach (IUserIgnore objUserIgnore in e.UserIgnores)
            {
                if (!_dicWorkspaceIgnores.ContainsKey(objWorkspace))
                {
                    _dicWorkspaceIgnores.Add(objWorkspace, new List<IUserIgnore>());
                }

                List<IUserIgnore> lstIgnoresFromCollection = _dicWorkspaceIgnores[objWorkspace];
                int iIgnoreCollectionCount = lstIgnoresFromCollection.Count;
                //Check if the value is the same, if so then it is not a new one so skip it
                bool bIgnoreIsEqual = false;
                for (int i = 0; i < iIgnoreCollectionCount; i++)
                {
                    if (lstIgnoresFromCollection[i].Pattern == objUserIgnore.Pattern)
                    {
                        bIgnoreIsEqual = true;
                        break;
                    }
                }

                if (!bIgnoreIsEqual)
                {
                    _GuiInterface.AddIgnoreFile(objUserIgnore.Pattern, objUserIgnore.Active, objWorkspace.Name);

                    _dicWorkspaceIgnores[objWorkspace].Add(objUserIgnore);
                }
                else
                {
                    _GuiInterface.SetIgnoreActiveStatus(objUserIgnore.Pattern, objUserIgnore.Active, objWorkspace.Name);
                }

            }
        }
        #endregion

        #region SettingFactory Events
        /// <summary>
        /// Each value is read back through Settings and not from the deleted rows, so the view
        /// shows whatever Settings now returns for them.
        /// </summary>
        private void SettingFactory_AllObjectsDeleted()
        {
            _GuiInterface.SetTheftGuardId(Settings.LocationID.ToString());
            _GuiInterface.SetFileserverRemovalEnabled(Settings.EnableFileserverRemoval);
            _GuiInterface.SetComputerDescription(Settings.ComputerDescription);
            _GuiInterface.SetShowUnimportedVaults(Settings.ShowUnimportedVaults);
            _GuiInterface.SetShowUnimportedVaults(Settings.ShowUnimportedVaults);
            SetMainImportDescription();
        }

        /// <summary>
        /// The wording follows AllowFolderSync, the same test
        /// _GuiInterface_workspaceMainImportClicked uses to choose between folder import and vault
        /// import.
        /// </summary>
        private void SetMainImportDescription()
        {
            _GuiInterface.SetMainImportDescription(
                Settings.AllowFolderSync
                    ? LocalizedStrings.Dashboard_mniContextImportAsSyncedFolder
                    : LocalizedStrings.Dashboard_mniContextImportAsSyncedVault);
        }

        /// <summary>
        /// Each deleted setting is matched by name and the view is refreshed from the Settings
        /// getter. Names not listed here are ignored.
        /// </summary>
        private void SettingFactory_ObjectsDeleted(List<Setting> arrObjects)
        {
            int objectAmount = arrObjects.Count;

            for (int i = 0; i < objectAmount; i++)
            {
                switch (arrObjects[i].Name)
                {
                    case "LocationID":
                        {
                            _GuiInterface.SetTheftGuardId(Settings.LocationID.ToString());
                        }
                        break;
                    case "ComputerDescription":
                        {
                            _GuiInterface.SetComputerDescription(Settings.ComputerDescription);
                        }
                        break;
                    case "EnableFileserverRemoval":
                        {
                            _GuiInterface.SetFileserverRemovalEnabled(Settings.EnableFileserverRemoval);
                        }
                        break;
                    case "ShowUnimportedVaults":
                        {
                            _GuiInterface.SetShowUnimportedVaults(Settings.ShowUnimportedVaults);
                        }
                        break;
                    case "AllowFolderSync":
                        {
                            _GuiInterface.AllowImportAsSynchronizedFolder = Settings.AllowFolderSync;
                            SetMainImportDescription();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// LocationID and ComputerDescription are pushed from the raw Value string of the setting.
        /// ShowUnimportedVaults and AllowFolderSync are read back through Settings. Other names are
        /// ignored.
        /// </summary>
        private void SettingFactory_ObjectsUpdated(List<Setting> arrObjects)
        {
            int objectAmount = arrObjects.Count;

            for (int i = 0; i < objectAmount; i++)
            {
                Setting objSetting = arrObjects[i];
                switch (objSetting.Name)
                {
                    case "LocationID":
                        {
                            _GuiInterface.SetTheftGuardId(objSetting.Value);
                        }
                        break;
                    case "ComputerDescription":
                        {
                            _GuiInterface.SetComputerDescription(objSetting.Value);
                        }
                        break;
                    case "ShowUnimportedVaults":
                        {
                            _GuiInterface.SetShowUnimportedVaults(Settings.ShowUnimportedVaults);
                        }
                        break;
                    case "AllowFolderSync":
                        {
                            _GuiInterface.AllowImportAsSynchronizedFolder = Settings.AllowFolderSync;
                            SetMainImportDescription();
                        }
                        break;
                }
            }
        }
        #endregion

        #region PermissionFactory Events

        /// <summary>
        /// With every permission gone, share and rename access is recomputed for each shown
        /// workspace.
        /// </summary>
        private void PermissionFactory_AllObjectsDeleted()
        {
            foreach (Workspace objWS in _lstWorkspaces)
            {
                SetWorkspaceAccess(objWS);
            }
        }

        private void PermissionFactory_ObjectsDeleted(List<Permission> arrObjects)
        {
            // Each distinct WorkspaceID is resolved once and unknown IDs are skipped. Example:
            // three permissions for workspace 7 and one for workspace 9 give two
            // SetWorkspaceAccess calls, including for workspaces without a row.
            foreach (Workspace objWS in arrObjects.Select(p => p.WorkspaceID).Distinct().Select(wsID => WorkspaceFactory.GetObject(wsID)))
            {
                if (objWS != null)
                {
                    SetWorkspaceAccess(objWS);
                }
            }
        }

        private void PermissionFactory_ObjectsUpdated(List<Permission> arrObjects)
        {
            foreach (Workspace objWS in arrObjects.Select(p => p.WorkspaceID).Distinct().Select(wsID => WorkspaceFactory.GetObject(wsID)))
            {
                if (objWS != null)
                {
                    SetWorkspaceAccess(objWS);
                }
            }
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// The setting is stored first, so the update path applies the new choice from then on.
        /// Showing adds every logged-on workspace that has no row yet, in label order. Hiding
        /// removes only the shown rows that are Unmounted.
        /// </summary>
        private void _GuiInterface_showHideUnimportedVaultsClicked(bool pValue)
        {
            Settings.ShowUnimportedVaults = pValue;

            if (pValue)
            {
                List<Workspace> lstWS = new List<Workspace>(WorkspaceFactory.getForLoggedOnAccounts());
                // string.Compare here is culture-sensitive and fixes the order in which
                // AddWorkspace is called.
                lstWS.Sort((Workspace x, Workspace y) => { return string.Compare(x.Label, y.Label); });

                foreach (Workspace objWorkspace in lstWS)
                {
                    if (!_lstWorkspaces.Contains(objWorkspace))
                    {
                        AddWorkspaceToDashboard(objWorkspace);
                    }
                }
            }
            else
            {
                // ToList takes a snapshot because RemoveWorkspacesFromDashboard changes
                // _lstWorkspaces.
                List<Workspace> lstWS = _lstWorkspaces.Where(objW => objW.Status == DriveState.Unmounted).ToList();
                RemoveWorkspacesFromDashboard(lstWS);
            }
        }

        private void _GuiInterface_workspaceManageExternalClientAccessClicked(string vaultName)
        {
            // The workspace Name fills {0} of the configured URL. Nothing happens for an unknown
            // name.
            Workspace objWS = WorkspaceFactory.getByName(vaultName);
            if (objWS != null)
            {
                Utilities.Browser.go(String.Format(Settings.ManageExternalClientAccessUrl, objWS.Name));
            }
        }

        private void _GuiInterface_workspacePropertiesClicked(string vaultName)
        {
            // The form receives whatever getByName returns for the clicked vault.
            GUIManager.show(new BelnoZo.Presentation.FormInfo.WorkspacePropertiesFormInfo(WorkspaceFactory.getByName(vaultName)));
        }

        private void _GuiInterface_workspaceShowActivityLogClicked(string vaultName)
        {
            GUIManager.show(new BelnoZo.Presentation.FormInfo.ActivityFormInfo(WorkspaceFactory.getByName(vaultName)));
        }

        private void _GuiInterface_workspaceDisconnectClicked(string vaultName)
        {
            // Clears AutoReConnect before disconnecting, the reverse of the connect handler, which
            // sets it.
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            objW.AutoReConnect = false;
            WorkspaceTask.getInstance().Disconnect(objW, SyncState.CONNECTED);
        }

        private void _GuiInterface_workspaceConnectClicked(string vaultName)
        {
            // Both flags are set before Connect runs, so they are in effect during the connection
            // attempt.
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            objW.AutoReConnect = true;
            Settings.AskProxyCredentials = true;
            WorkspaceTask.getInstance().Connect(objW);
        }

        private void _GuiInterface_workspaceSyncNowClicked(string vaultName)
        {
            var objW = WorkspaceFactory.getByName(vaultName);
            Settings.AskProxyCredentials = true;
            log.Info($"User clicked Sync Now: Scheduling sync for {vaultName}");
            // The log line is written before the sync is scheduled.
            Syncer.sync(objW);
        }

        private void _GuiInterface_workspaceHandleSyncProblemsClicked(string pLabel)
        {
            // The label is not used. Sync-problem and quota clicks open the same form.
            Show(new SyncProblemHandlerFormInfo());
        }

        private void _GuiInterface_workspaceIgnoreFilesClicked(string vaultName)
        {
            GUIManager.show(new BelnoZo.Presentation.FormInfo.IgnoresFormInfo(WorkspaceFactory.getByName(vaultName)));
        }

        private void _GuiInterface_workspaceToggleIgnoreClicked(string pIgnore, bool pActive, string vaultName)
        {
            // The user ignore is looked up by exact pattern on the vault behind the clicked
            // workspace.
            var objIgnore = VaultManager.GetVault(WorkspaceFactory.getByName(vaultName).Name).Ignores.GetUserIgnores().FirstOrDefault(i => i.Pattern == pIgnore);
            // Checked turns into an enable request and unchecked into a disable request, both
            // through IgnoreTask.
            if (pActive)
            {
                IgnoreTask.EnableIgnore(objIgnore);
            }
            else
            {
                IgnoreTask.DisableIgnore(objIgnore);
            }
        }

        private void _GuiInterface_workspaceRemoveClicked(string vaultName)
        {
            GUIManager.show(new BelnoZo.Presentation.FormInfo.RemoveWorkspaceFormInfo(WorkspaceFactory.getByName(vaultName)));
        }

        private void _GuiInterface_workspaceSuspendClicked(string vaultName)
        {
            GUIManager.show(new BelnoZo.Presentation.FormInfo.SuspendWorkspaceFormInfo(WorkspaceFactory.getByName(vaultName)));
        }

        private void _GuiInterface_workspaceInviteGuestsClicked(string vaultName)
        {
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            Settings.AskProxyCredentials = true;
            GUIManager.show(new InviteNewGuestFormInfo(objW));
        }

        private void _GuiInterface_workspaceMainImportClicked(string vaultName, string vaultLabel)
        {
            // Uses the same AllowFolderSync test as SetMainImportDescription, so the button does
            // what its label says.
            if (Settings.AllowFolderSync)
            {
                _GuiInterface_workspaceImportAsSyncedFolderClicked(vaultName, vaultLabel);
            }
            else
            {
                _GuiInterface_workspaceImportAsSyncedVaultClicked(vaultName, vaultLabel);
            }
        }


        private void _GuiInterface_workspaceImportAsSyncedVaultClicked(string vaultName, string vaultLabel)
        {
            // A proposal that is fixed for this label dictates the drive type. Otherwise
            // vDriveFactory.autoDetect picks it.
            DriveTypeProposal objDriveTypeProposal = DriveTypeHandler.getDriveTypeForLabel(vaultLabel);
            if (objDriveTypeProposal.IsFixed)
            {
                activateWorkspace(vaultName, vaultLabel, objDriveTypeProposal.DriveType);
            }
            else
            {
                activateWorkspace(vaultName, vaultLabel, BelnoZo.Business.VirtualDrive.vDriveFactory.autoDetect());
            }
        }

        private void _GuiInterface_workspaceImportAsWebDriveClicked(string vaultName, string vaultLabel)
        {
            activateWorkspace(vaultName, vaultLabel, VirtualDriveImportOptions.WEB_DRIVE);
        }

        private void _GuiInterface_workspaceImportAsSyncedFolderClicked(string vaultName, string vaultLabel)
        {
            activateWorkspace(vaultName, vaultLabel, VirtualDriveImportOptions.SYNCED_FOLDER);
        }

        private void activateWorkspace(string vaultName, string vaultLabel, VirtualDriveImportOptions pType)
        {
            // Importing must be allowed, a WEB_DRIVE also needs AllowImportAsWebDrive, and a
            // SYNCED_FOLDER also needs AllowFolderSync. Other types need only AllowImporting.
            // Example: a web drive request with AllowImportAsWebDrive off skips this block and
            // ends in the LOCAL_REPLICA_ACTIVATE error below.
            if (Settings.AllowImporting && (pType != VirtualDriveImportOptions.WEB_DRIVE || Settings.AllowImportAsWebDrive) && (pType != VirtualDriveImportOptions.SYNCED_FOLDER || Settings.AllowFolderSync))
            {
                Workspace objW = WorkspaceFactory.getByName(vaultName);
                // Only an existing Unmounted workspace is activated. A missing or already mounted
                // one falls through to the error message.
                if (objW != null && objW.Status == DriveState.Unmounted)
                {
                    LocalReplica objLR = LocalReplicaFactory.getByWorkspace(objW);
                    if (objLR != null)
                    {
                        // The chosen type is saved to the replica before activation, so it stays
                        // recorded even if activation then fails.
                        objLR.Type = pType;
                        LocalReplicaFactory.Update(objLR);
                    }
                    try
                    {
                        // The loading message is cleared only after activation returns. On failure
                        // an error message replaces it.
                        _GuiInterface.SetMessage(GUIMessageCode.AVAILABLE__OPERATION_DUE, GUIKnightRiderType.Loading);
                        if (pType == VirtualDriveImportOptions.SYNCED_FOLDER)
                        {
                            // A synced folder first gets a default directory built from the label
                            // and name, then that directory is activated.
                            string strDirectoryLocation = WorkspaceTask.getInstance().CreateActiveDirectoryDefaultLocation(vaultLabel, vaultName);
                            WorkspaceTask.getInstance().activateDirectory(objW, strDirectoryLocation);
                        }
                        else
                        {
                            WorkspaceTask.getInstance().activate(objW);
                        }
                        _GuiInterface.ClearMessage();
                    }
                    catch (ActivateWorkpaceException Ex) when (Ex.Code == 50)
                    {
                        // The exception filter sends only Code 50 to this report. Any other
                        // ActivateWorkpaceException, like every other exception, reaches the
                        // general catch below.
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.LOCAL_REPLICA_ACTIVATE_DATABASE_NOT_EMPTY, "Workspace activation Database not empty!", Ex);
                        _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_ACTIVATE_DATABASE_NOT_EMPTY, GUIKnightRiderType.Error);
                    }
                    catch (Exception Ex)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.LOCAL_REPLICA_ACTIVATE, "Workspace activation failed!", Ex);
                        _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_ACTIVATE, GUIKnightRiderType.Error);
                    }
                    // After any attempt, successful or not, the return skips the generic error
                    // below.
                    return;
                }
            }
            _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_ACTIVATE, GUIKnightRiderType.Error);
        }

        private void _GuiInterface_workspaceUsersAndPermissionsClicked(string vaultName)
        {
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            Account objAcc = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objW);
            // The permissions page gets the email of the logged-on account with the highest
            // permissions and the workspace Name.
            Utilities.Browser.go(String.Format(Settings.MyDorneVioUrl + "?AccountEmail={0}#/vaults/vault-permissions/{1}", objAcc.Email, objW.Name));
        }

        private void _GuiInterface_workspaceRetryClicked(string vaultName)
        {
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            // A failed mount is retried with Open. A mounted workspace with a failed connection is
            // reconnected the same way as the connect button. Any other state does nothing.
            if (objW.Status == DriveState.MountFailed)
            {
                WorkspaceTask.getInstance().Open(objW);
            }
            else if (objW.Status == DriveState.Mounted && objW.ConnectStatus == WorkspaceConnectState.Failed)
            {
                objW.AutoReConnect = true;
                Settings.AskProxyCredentials = true;
                WorkspaceTask.getInstance().Connect(objW);
            }
        }

        private void _GuiInterface_workspaceOpenClicked(string vaultName)
        {
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            // The local folder opens only when the workspace is mounted and its replica path
            // exists. Otherwise the vault's web page opens instead.
            if (objW.Status == DriveState.Mounted)
            {
                LocalReplica objLR = LocalReplicaFactory.getByWorkspace(objW);
                if (System.IO.Directory.Exists(objLR.CurrentPath))
                {
                    Utilities.FileManager.open(objLR.CurrentPath);
                    return;
                }
            }
            Utilities.Browser.go(String.Format("{0}/#/vault/navigate-vault-files/{1}/", Settings.MyDorneVioUrl, objW.Name));
        }

        private void _GuiInterface_workspaceGetHelpClicked(string vaultName)
        {
            string strHelpUrl = Settings.WebHelpUrl;

            Workspace objW = WorkspaceFactory.getByName(vaultName);
            // Checked in order: a failed mount comes first, then action required, then local disk
            // quota. Anything else keeps the general help URL.
            if (objW.Status == DriveState.MountFailed)
            {
                strHelpUrl = Settings.UnableToMountFAQUrl;
            }
            else if (objW.Status == DriveState.Mounted && objW.SyncStatus == SyncState.ACTION_REQUIRED)
            {
                strHelpUrl = Settings.ActionRequiredFAQUrl;
            }
            else if (objW.Status == DriveState.Mounted && objW.SyncStatus == SyncState.LOCAL_DISK_QUOTA_EXCEEDED)
            {
                strHelpUrl = Settings.LocalDiskSpaceWarningFAQUrl;
            }
            Utilities.Browser.go(strHelpUrl);
        }

        private void _GuiInterface_workspaceOpenWebInterfaceClicked(string vaultName)
        {
            Workspace objW = WorkspaceFactory.getByName(vaultName);
            Utilities.Browser.go(String.Format("{0}/#/vault/navigate-vault-files/{1}/", Settings.MyDorneVioUrl, objW.Name));
        }

        private void _GuiInterface_accountPurchaseClicked(string pEmail)
        {
            // The email is ignored and every account gets the same buy URL.
            Utilities.Browser.go(Settings.BuyWorkspaceUrl);
        }

        private void _GuiInterface_quotaFaqClicked(string pWorkspaceName)
        {
            Utilities.Browser.go(Settings.QuotaExceededFAQUrl);
        }
        #endregion

        #region Helpers


        /// <summary>
        /// Defaults to the brand color, a fixed link color and no header image, and uses the first
        /// logged-on account in _lstAccounts when there is one. Example: with accounts a@x (logged
        /// off) and b@x (logged on), sorted by email at load, b@x supplies the colors and image.
        /// </summary>
        private void setTheme()
        {
            string Color = BrandSettings.BrandColor;
            string Link = "#FF666666";
            byte[] Image = null;

            var AccountInvite = _lstAccounts.FirstOrDefault(a => a.LogonStatus == LogonStatus.LoggedOn);
            if (AccountInvite != null)
            {
                Color = AccountInvite.HeaderColor;
                Link = AccountInvite.LinkColor;
                Image = AccountInvite.HeaderImageData;
            }
            _GuiInterface.SetTheme(Color, Link, Image);
        }




        #endregion

        #region load logic
        private void _GuiInterface_load()
        {
            // load unsubscribes itself first, so a second load event cannot fill the view twice.
            _GuiInterface.load -= _GuiInterface_load;
            try
            {
                if (CurrentEnvironment.Platform == OSPlatform.DESKTOP)
                {

                    // Desktop only. A failure here is reported and load continues without the
                    // menu.
                    MainMenuController objMainmenuController = new MainMenuController(GUIManager.createInvoker<IMainMenu>(_GuiInterface.WrappedInterface as IMainMenu));
                    objMainmenuController._GuiInterface_load();
                }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.UNEXPECTED_ERROR, "Failed to create MainmenuController. The Menu won't work!!", ex);
            }

            // When no ACL for a logged-on account needs action, ShowUnimportedVaults is forced on
            // before workspaces are added, so unmounted workspaces also get rows.
            if (AclFactory.getAclsForLoggedOnAccountsByStatus(AclState.ActionRequired).Count == 0)
            {
                Settings.ShowUnimportedVaults = true;
            }

            _GuiInterface.SetFileserverRemovalEnabled(Settings.EnableFileserverRemoval);
            _GuiInterface.SetImportRowVisable(GetActivationEnabled());

            // The spinner animation is turned off on OSX only.
            _GuiInterface.SetAllowSpinnerAnimation(!(CurrentEnvironment.CurrentOperatingSystem == DaldeNor.OperatingSystem.OSX));

            // Every account from the factory gets a row here, logged on or not, sorted by email
            // with a culture-sensitive compare.
            _lstAccounts = new List<Account>(AccountFactory.GetAll());
            _lstAccounts.Sort((Account x, Account y) => { return string.Compare(x.Email, y.Email); });

            foreach (Account objAccount in _lstAccounts)
            {
                _GuiInterface.AddAccount(
                    objAccount.Email,
                    GetGUILogonStatus(objAccount),
                    (bool)objAccount.Trial,
                    (DateTime)objAccount.TrialExpiryDate,
                    (int)objAccount.TrialDaysLeft,
                    (objAccount.Trial && !Settings.HidePurchase && !string.IsNullOrEmpty(Settings.BuyWorkspaceUrl)));
            }

            // Runs after the account list is filled, because setTheme picks from it.
            setTheme();


            List<Workspace> lstWS = new List<Workspace>(WorkspaceFactory.getForLoggedOnAccounts());
            lstWS.Sort((Workspace x, Workspace y) => { return string.Compare(x.Label, y.Label); });

            foreach (Workspace objWorkspace in lstWS)
            {
                // Uses the same visibility rule as the update path: a workspace that is not
                // Unmounted, or any workspace when unimported vaults are shown.
                if (objWorkspace.Status != DriveState.Unmounted || Settings.ShowUnimportedVaults)
                {
                    AddWorkspaceToDashboard(objWorkspace);
                }
            }

            _GuiInterface.SetTheftGuardId(Settings.LocationID.ToString());
            _GuiInterface.SetComputerDescription(Settings.ComputerDescription);
            // Importing is allowed when the setting allows it or when no drive mappings are
            // configured.
            _GuiInterface.AllowImporting = Settings.AllowImporting || Settings.DriveMappings.Count == 0;
            _GuiInterface.AllowImportAsWebDrive = Settings.AllowImportAsWebDrive;
            _GuiInterface.AllowImportAsSynchronizedFolder = Settings.AllowFolderSync;
            _GuiInterface.SetShowUnimportedVaults(Settings.ShowUnimportedVaults);

            // Factory subscriptions come only after the initial fill, and each has a matching
            // removal in _GuiInterface_closed.
            AclFactory.ObjectsUpdated += AclFactory_ObjectsUpdated;
            AclFactory.ObjectsDeleted += AclFactory_ObjectsDeleted;
            AclFactory.AllObjectsDeleted += AclFactory_AllObjectsDeleted;

            // AccountFactory Events
            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;

            // WorkspaceFactory Events
            WorkspaceFactory.WorkspaceLabelChanged += WorkspaceFactory_WorkspaceLabelChanged;
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;

            // Vault Events
            VaultManager.VaultAdded += VaultManager_VaultAdded;

            // SettingFactory Events
            SettingFactory.ObjectsUpdated += SettingFactory_ObjectsUpdated;
            SettingFactory.ObjectsDeleted += SettingFactory_ObjectsDeleted;
            SettingFactory.AllObjectsDeleted += SettingFactory_AllObjectsDeleted;

            // PermissionFactory Events
            PermissionFactory.ObjectsUpdated += PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted += PermissionFactory_ObjectsDeleted;
            PermissionFactory.AllObjectsDeleted += PermissionFactory_AllObjectsDeleted;

            // Sets the main import button's wording from AllowFolderSync once the initial fill is
            // done.
            SetMainImportDescription();

            // The view is activated last, once all rows, settings and handlers are in place.
            _GuiInterface.activate();

        }
        #endregion
    }
}
