/*
 * Drives the tray status icon: it turns menu clicks into forms and tasks, and keeps the icon, the
 * account list and the per-workspace quick-ignore entries in step with changes to workspaces,
 * vaults and accounts. initialise attaches the click and notification handlers. The load handler
 * attaches the factory and vault handlers, so the event-driven refreshes start only after the view
 * has loaded. Two pieces of state are shared: the private workspaces list, which says which
 * workspaces have quick-ignore entries, and the last icon state, which refreshSyncState compares
 * against so the view is told only about changes. Each workspace event runs refreshSyncState
 * first, then handles the quick-ignore entries, and most then call calculateShowSyncAll.
 */
using System;
using System.Collections.Generic;
using Logging;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using Ignores;
using Client.Problems.Sync;
using System.Linq;
using Client.Vault;
using Client.Vault.Dashboard;
using IIgnores = Ignores.IIgnores;

namespace BelnoZo.Presentation
{
    public class StatusIconController : BaseController<IStatusIcon, StatusIconFormInfo>
    {
        // Main Class Logger
        private static readonly ILog log = LogManager.GetClassLogger(typeof(StatusIconController));

        /// <summary>
        /// This holds the workspaces whose quick-ignore entries are in the menu. It stays null
        /// until AddQuickIgnores first finds initialised workspaces, so handlers that read it
        /// check it for null first. It is a private copy, so removing items never touches the
        /// factory's cached list.
        /// </summary>
        private List<Workspace> workspaces;

        #region Member Variables

        /// <summary>
        /// Show a status in the GUI of what the client is busy with
        /// </summary>
        private GUIStatusIconState _enmnSyncState = GUIStatusIconState.Busy;

        #endregion

        #region Construction

        public StatusIconController(IStatusIcon pStatusIcon) : base(pStatusIcon)
        {
        }

        public StatusIconController(IStatusIcon pStatusIcon, StatusIconFormInfo pFormInfo) : base(pStatusIcon, pFormInfo)
        {
        }
        #endregion

        /// <summary>
        /// Only the menu clicks and notification events are attached here; factory and vault events
        /// wait for the view's load event. calculateShowSyncAll runs here so the sync-all setting
        /// is sent before the view loads.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.openClicked += new ClickEventHandler(GuiInterface_OpenClicked);
            _GuiInterface.doubleClicked += new ClickEventHandler(_GuiInterface_doubleClicked);
            _GuiInterface.exitClicked += new ClickEventHandler(GuiInterface_ExitClicked);
            _GuiInterface.ignoresClicked += new genericEventHandler<string, string, bool>(_GuiInterface_ignoresClicked);
            _GuiInterface.syncAllClicked += new ClickEventHandler(_GuiInterface_syncAllClicked);
            _GuiInterface.accountToLogOnLogOffClicked += new ClickEventHandler(_GuiInterface_accountToLogOnLogOffClicked);
            _GuiInterface.manageIgnoresClicked += new genericEventHandler<string>(_GuiInterface_manageIgnoresClicked);
            _GuiInterface.optionClicked += new ClickEventHandler(_GuiInterface_preferencesClicked);
            _GuiInterface.removeAccountClicked += new genericEventHandler<string>(removeAccount_Clicked);
            _GuiInterface.load += new genericEventHandler(_GuiInterface_load);
            // GUIManager exposes these as static events. Both kinds of notification go to the same
            // ShowNotification method on the icon.
            GUIManager.ShowSpecificNotification += new genericEventHandler<ISpecificNotification>(GUIManager_ShowSpecificNotification);
            GUIManager.ShowNotification += new genericEventHandler<INotification>(GUIManager_ShowNotification);
            calculateShowSyncAll();
        }

        private void GUIManager_ShowNotification(INotification notification)
        {
            _GuiInterface.ShowNotification(notification);
        }

        void GUIManager_ShowSpecificNotification(ISpecificNotification notification)
        {
            _GuiInterface.ShowNotification(notification);
        }

        void _GuiInterface_load()
        {
            // This runs before any workspace handler is attached, so the list comes from the
            // workspaces that are already initialised. If there are none, the list stays null and
            // the later handlers build it.
            AddQuickIgnores();

            // The menu becomes exit-only only when all four conditions hold: the forced version is
            // newer than the running client, no account is logged on, and a deadline is given and
            // is negative. For example, a deadline of -1 with no logged-on accounts gives
            // exit-only, while a deadline of 3 or null leaves the menu as it is.
            UpdaterTask.completed += delegate(bool pUpdatesAvailable, Version pForceVersion, Version pAvailableVersion, int? pDeadline)
            {
                if (pForceVersion > Settings.ClientVersion && AccountFactory.getLoggedOnAccounts().Count == 0 && pDeadline != null && pDeadline < 0)
                {
                    // Exit Dornevio
                    _GuiInterface.SetExitOnly(true);
                }
            };

            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsChanged;
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;

            VaultManager.VaultAdded += VaultManager_VaultAdded;
            VaultManager.VaultRemoved += VaultManager_VaultRemoved;

            // Add an event handler to all the ignores
            foreach (IDashboardVault vault in VaultManager.GetAll())
            {
                // Vaults that already exist get their ignore handlers here. Vaults added later get
                // them through VaultManager_VaultAdded.
                vault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
                vault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
            }

            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;
            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;

            _GuiInterface.SetVersion(getVersion());

            // Whether the log on/log off entries are hidden follows the HideAccountsInMenu setting
            // when the view loads.
            _GuiInterface.SetHideLogonLogoff(Settings.HideAccountsInMenu);

            UpdateAccounts();
        }

        private void UpdateAccounts()
        {
            // The whole list is resent each time, as emails sorted case-insensitively in the
            // current culture, so "bob@x" and "Alice@y" are shown as "Alice@y", "bob@x".
            _GuiInterface.SetAccounts(
                AccountFactory.GetAll().
                Select(a => a.Email).
                OrderBy(e => e, StringComparer.CurrentCultureIgnoreCase).ToList());
        }

        /// <summary>
        /// All three account events rebuild the full list instead of applying the changed accounts.
        /// </summary>
        void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            UpdateAccounts();
        }

        void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            UpdateAccounts();
        }

        void AccountFactory_AllObjectsDeleted()
        {
            UpdateAccounts();
        }

        void VaultManager_VaultAdded(object sender, DashboardVaultEventArgs e)
        {
            // The handlers are removed before they are added, so a vault reported as added more
            // than once still has one subscription each. Removing a handler that was never
            // attached does nothing for a C# event.
            e.Vault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
            e.Vault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
        }

        void VaultManager_VaultRemoved(object sender, DashboardVaultEventArgs e)
        {
            // Detaching here stops a removed vault's ignore changes from starting menu rebuilds.
            e.Vault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
        }

        private void Ignores_UserIgnoresAdded(object sender, UserIgnoresEventArgs e)
        {
            bool update = false;
            // The sender's workspace name is used to find the workspace. The menu is rebuilt only
            // when that workspace is in the list. While the list is null, ignore changes are
            // skipped.
            IIgnores ign = sender as IIgnores;
            Workspace workspace = WorkspaceFactory.getByName(ign.WorkspaceName);

            if (workspaces != null && workspaces.Contains(workspace))
            {
                update = true;
            }

            if (update)
            {
                AddQuickIgnores();
            }
        }

        void Ignores_UserIgnoresRemoved(object sender, UserIgnoresEventArgs e)
        {
            bool update = false;
            IIgnores ign = sender as IIgnores;
            Workspace workspace = WorkspaceFactory.getByName(ign.WorkspaceName);

            if (workspaces != null && workspaces.Contains(workspace))
            {
                update = true;
            }

            if (update)
            {
                AddQuickIgnores();
            }
            // This handler also recalculates sync-all visibility; the added handler does not.
            calculateShowSyncAll();
        }

        /// <summary>
        /// The icon state is refreshed first. Then each deleted workspace that appears in the list
        /// has its menu entries removed by label and is taken out of the list. If a cached entry
        /// with the same ID was Online, the remaining workspaces are sent again once all deletions
        /// are done. If it was not Online, that entry is removed by index at once.
        /// </summary>
        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            // fire event
            refreshSyncState();

            bool update = false;

            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (workspaces != null && workspaces.Contains(arrObjects[i]))
                {
                    for (int j = 0; j < workspaces.Count; j++)
                    {
                        if (workspaces[j].ID == arrObjects[i].ID)
                        {
                            if (workspaces[j].Status == DriveState.Online)
                            {
                                update = true;
                            }
                            else
                            {
                                workspaces.RemoveAt(j);
                            }
                            break;
                        }
                    }
                    // This takes the deleted object out of the list when it is still there after
                    // the ID loop.
                    workspaces.Remove(arrObjects[i]);
                    RemoveQuickIgnores(arrObjects[i].Label);
                }
            }

            if (update)
            {
                AddQuickIgnores();
            }
        }

        /// <summary>
        /// Every listed label has its menu entries removed. The list is then set to null, so
        /// AddQuickIgnores reads the initialised workspaces from the factory again; if there are
        /// none, it stays null and nothing is sent.
        /// </summary>
        private void WorkspaceFactory_AllObjectsDeleted()
        {
            refreshSyncState();

            if (workspaces != null)
            {
                foreach (Workspace deleted in workspaces)
                {
                    RemoveQuickIgnores(deleted.Label);
                }
                workspaces = null;
            }

            AddQuickIgnores();

            calculateShowSyncAll();
        }

        /// <summary>
        /// Event handler for event when vaults have changed.
        /// </summary>
        private void WorkspaceFactory_ObjectsChanged(List<Workspace> changedWorkspaces)
        {
            bool update = false;
            // fire event
            refreshSyncState();

            // Workspaces the menu knows are compared by ID against the cached copy. When the
            // status changes and the new status is not Online, the workspace is taken out of the
            // list. Unknown workspaces join only when they arrive Online. Until the list exists, it
            // is built from the initialised workspaces.
            if (workspaces == null)
            {
                // With no list yet, the list is read fresh from the factory and the
                // change-by-change comparison below is skipped.
                AddQuickIgnores();
                calculateShowSyncAll();
                return;
            }
            for (int i = 0; i < changedWorkspaces.Count; i++)
            {
                Workspace workspace = changedWorkspaces[i];

                if (workspaces.Contains(workspace))
                {
                    for (int j = 0; j < workspaces.Count; j++)
                    {
                        Workspace lworkspace = workspaces[j];
                        // lworkspace is the cached entry and workspace is the changed one, matched
                        // by ID. For example, if the cached entry is Online and the change reports
                        // Offline, the entry is removed from the list and the menu is rebuilt
                        // without it. If both report Online, nothing changes.
                        if (lworkspace.ID == workspace.ID)
                        {
                            if (lworkspace.Status != workspace.Status)
                            {
                                if (workspace.Status != DriveState.Online)
                                {
                                    workspaces.RemoveAt(j);    
                                }
                                update = true;
                            }

                            // This test uses the cached entry's status: the label's menu entries
                            // are removed when that status is neither Online nor Offline.
                            if (lworkspace.Status != DriveState.Online && lworkspace.Status != DriveState.Offline)
                            {
                                RemoveQuickIgnores(workspace.Label);
                            }
                        }
                    }
                }
                else
                {
                    // A workspace that is not in the list joins only if it arrives Online. Any
                    // other status leaves it out and does not start a rebuild.
                    if (changedWorkspaces[i].Status == DriveState.Online)
                    {
                        workspaces.Add(changedWorkspaces[i]);
                        update = true;
                    }
                 }
            }

            if (update)
            {
                AddQuickIgnores();
            }
            // Sync-all visibility is recalculated after every change, even when the menu was not
            // rebuilt.
            calculateShowSyncAll();
        }

        private void removeAccount_Clicked(string pEmail)
        {
            // The account is looked up by the email the menu sent, and the removal form is opened
            // for it.
            GUIManager.show(new RemoveAccountFormInfo(AccountFactory.getByEmail(pEmail)));
        }

        void GuiInterface_OpenClicked()
        {
            // A menu Open and a double-click both go through open().
            open();
        }

        void GuiInterface_ExitClicked()
        {
            ExitApplication(true);
        }

        void _GuiInterface_doubleClicked()
        {
            open();
        }

        /// <summary>
        /// Handles the LOG ON / ADD ACCOUNT context menu item
        /// </summary>
        void _GuiInterface_accountToLogOnLogOffClicked()
        {
            // This checks whether any account exists, not whether one is logged on. If any account
            // exists, the logon form is shown; if none exists, the add-account wizard is shown.
            if (AccountFactory.GetAll().Count > 0)
            {
                GUIManager.show(new LogonFormInfo());
            }
            else
            {
                GUIManager.show(new AddAccountWizardFormInfo());
            }
        }

        /// <summary>
        /// Button Click: Sync All
        /// </summary>
        void _GuiInterface_syncAllClicked()
        {
            log.Info("User clicked Sync All Fileservers in StatusIcon");
            // This local variable hides the field and holds a fresh list of initialised workspaces
            // from the factory, so every initialised workspace is synced, not only those in the
            // menu.
            List<Workspace> workspaces = WorkspaceFactory.getInitialized();
            if (workspaces != null)
            {
                for (int i = 0; i < workspaces.Count; i++)
                {
                    Syncer.sync(workspaces[i]);
                }
            }
        }

        void _GuiInterface_ignoresClicked(string vaultName, string pPattern, bool arg3)
        {
            // The menu sends a vault name and a pattern. The vault is found through the
            // workspace's Name, and the ignore is flipped: an active ignore is disabled and an
            // inactive one is enabled. If the workspace or the pattern is not found, nothing
            // happens.
            Workspace workspace = WorkspaceFactory.getByName(vaultName);

            IUserIgnore ign;
            if (workspace != null && VaultManager.GetVault(workspace.Name).Ignores.TryGetUserIgnore(pPattern, out ign))
            {
                if (ign.Active)
                {
                    IgnoreTask.DisableIgnore(ign);
                }
                else
                {
                    IgnoreTask.EnableIgnore(ign);
                }
            }
        }

        /// <summary>
        /// Open Manage Ignores Dialog
        /// </summary>
        void _GuiInterface_manageIgnoresClicked(string vaultName)
        {
            Workspace workspace = WorkspaceFactory.getByName(vaultName);
            // An unknown vault name opens no dialog.
            if (workspace != null)
            {
                GUIManager.show(new IgnoresFormInfo(workspace));
            }
        }

        /// <summary>
        /// Open preferences window
        /// </summary>
        void _GuiInterface_preferencesClicked()
        {
            GUIManager.show(new DashboardSettingsFormInfo());
        }

        /// <summary>
        /// Gets the product version
        /// </summary>
        private string getVersion()
        {
            // Get Version Number
            Version myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            return string.Format("{0}.{1}.{2}", myVersion.Major, myVersion.Minor, myVersion.Build);
        }

        /// <summary>
        /// With no logged-on account, the state is Busy. Otherwise each initialised workspace adds
        /// to one counter, chosen by its sync status, and the counters are read in a fixed priority
        /// order: Syncing, Refreshing, Problem, OutOfQuota, FilterChainProblem (which also counts
        /// ProblemAccess), FilesOlderThanRestoration, LocalRestorePointNeeded, Conflict, Warning,
        /// Initializing. If no counter is set, the state is ReadyForSync. For example, one
        /// workspace in Conflicts and one Syncing gives Syncing.
        /// </summary>
        private void refreshSyncState()
        {
            GUIStatusIconState enmnSyncState = GUIStatusIconState.ReadyForSync;

            if (AccountFactory.getLoggedOnAccounts().Count == 0)
            {
                enmnSyncState = GUIStatusIconState.Busy;
            }
            else
            {
                List<Workspace> workspaces = WorkspaceFactory.getInitialized();

                int intSyncingCount = 0;
                int intInitializingCount = 0;
                int intRefreshingCount = 0;
                int intConflictCount = 0;
                int intProblemCount = 0;
                int intOutOfQuotaCount = 0;
                int intFilterChainProblemCount = 0;
                int intDangerous = 0;
                int intOlder = 0;
                int intNewer = 0;

                foreach (Workspace workspace in workspaces)
                {
                    switch (workspace.SyncStatus)
                    {
                        case Sync.SyncState.Scanning:
                        case Sync.SyncState.LocalInitialising:
                            intInitializingCount += 1;
                            break;

                        case Sync.SyncState.ProblemFilterChainBroken:
                            intFilterChainProblemCount += 1;
                            break;

                        case Sync.SyncState.ProblemQuotaExceeded:
                        case Sync.SyncState.DISK_QUOTA_EXCEEDED: // as the sync tasks (068 NewSyncTask) set it
                            intOutOfQuotaCount += 1;
                            break;

                        case Sync.SyncState.ProblemAccess:
                            intFilterChainProblemCount += 1;
                            break;

                        case Sync.SyncState.Refreshing:
                            intRefreshingCount += 1;
                            break;

                        case Sync.SyncState.Syncing:
                        case Sync.SyncState.SYNCING: // as the sync tasks (068 NewSyncTask) set it
                            intSyncingCount += 1;
                            break;

                        case Sync.SyncState.Conflicts:
                            intConflictCount += 1;
                            break;

                        case Sync.SyncState.ProblemDangerousDataChanged:
                            intDangerous += 1;
                            break;

                        case Sync.SyncState.Problems:
                        case Sync.SyncState.USER_ACTION_REQUIRED: // as the sync tasks (068 NewSyncTask) set it
                            intProblemCount += 1;
                            break;

                        case Sync.SyncState.ProblemRestorePointNeeded:
                            intOlder += 1;
                            break;
                            
                        // intNewer feeds FilesOlderThanRestoration and intOlder feeds
                        // LocalRestorePointNeeded, and intNewer is checked first.
                        case Sync.SyncState.ProblemLocalFilesNewerThanRestorePoint:
                            intNewer++;
                            break;
                    }

                    // The priority chain runs after every workspace, but the counters only grow,
                    // so the result is the same as checking once after the loop.
                    if (intSyncingCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Syncing;
                    }
                    else if (intRefreshingCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Refreshing;
                    }
                    else if (intProblemCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Problem;
                    }
                    else if (intOutOfQuotaCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.OutOfQuota;
                    }
                    else if (intFilterChainProblemCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.FilterChainProblem;
                    }
                    else if (intNewer > 0)
                    {
                        enmnSyncState = GUIStatusIconState.FilesOlderThanRestoration;
                    }
                    else if (intOlder > 0)
                    {
                        enmnSyncState = GUIStatusIconState.LocalRestorePointNeeded;
                    }
                    else if (intConflictCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Conflict;
                    }
                    else if (intDangerous > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Warning;
                    }
                    else if (intInitializingCount > 0)
                    {
                        enmnSyncState = GUIStatusIconState.Initializing;
                    }
                }
            }

            // The icon is updated only when the state has changed. Because the stored state starts
            // as Busy, a first refresh with no logged-on account sends nothing.
            if (enmnSyncState != _enmnSyncState)
            {
                _enmnSyncState = enmnSyncState;
                _GuiInterface.updateIcon(enmnSyncState);
            }
        }

        /// <summary>
        /// Shows the dashboard form.
        /// </summary>
        private static void open()
        {
            // At least one account present
            if (BelnoZo.Business.AccountFactory.getInstance().GetAll().Count == 0)
            {
                // The checks run in order: no accounts opens the wizard, accounts but none logged
                // on opens the logon form, and only then is the dashboard shown.
                log.Info("StatusIcon > Open: No Accounts Found ==> showing Add Account Wizard.");
                GUIManager.show(new AddAccountWizardFormInfo());
                return;
            }

            // At least one account logged on
            if (BelnoZo.Business.AccountFactory.getInstance().getLoggedOnAccounts().Count == 0)
            {
                log.Info("StatusIcon > Open: No Logged on Accounts Found: showing Logon form.");
                GUIManager.show(new LogonFormInfo());
                return;
            }

            // Show dashboard form if at least one account is logged on.
            GUIManager.show(new DashboardFormInfo());
        }

        /// <summary>
        /// calculate whether to show the 'sync all' button in the right click on the tray icon.
        /// </summary>
        private void calculateShowSyncAll()
        {
            // The value starts true and stays true only while every active Online workspace's
            // local replica has DirectServerLink; workspaces that are not Online are skipped. For
            // example, with two Online workspaces where one has no direct link, false is passed.
            // With no Online workspaces, true is passed.
            List<Workspace> workspaces = WorkspaceFactory.getActive();
            bool showSyncAll = true;

            foreach (Workspace workspace in workspaces)
            {
                if (workspace.Status == DriveState.Online)
                {
                    showSyncAll = showSyncAll && LocalReplicaFactory.getByWorkspace(workspace).DirectServerLink;
                }
            }

            // The computed value is passed straight to SetHideSyncAll.
            _GuiInterface.SetHideSyncAll(showSyncAll);
        }

        private void AddQuickIgnores()
        {
            // The list is built only when it is null. It is a copy of the factory list, so
            // removals from it do not change the factory's list. An empty or null result resets it
            // to null, so a later call tries again.
            if (workspaces == null)
            {
                workspaces = WorkspaceFactory.getInitialized();

                if (workspaces != null && workspaces.Count > 0)
                {
                    // Make it a new (copied) list so it can be used below as it is not same as the cachedfactory list.
                    workspaces = new List<Workspace>(workspaces);
                }
                else
                {
                    workspaces = null;
                    return;
                }
            }

            Dictionary<string, Dictionary<string, bool>> userWorkspaceIgnordDictionary = new Dictionary<string, Dictionary<string, bool>>();

            // The list can become empty after removals. In that case nothing is sent to the view.
            if (workspaces.Count == 0)
            {
                return;
            }

            for (int i = 0; i < workspaces.Count; i++)
            {
                // The view receives a dictionary of workspace label to pattern to active flag.
                // Each label is added before the vault is read, so if reading fails the label is
                // still sent with no patterns.
                if (!userWorkspaceIgnordDictionary.ContainsKey(workspaces[i].Label))
                {
                    userWorkspaceIgnordDictionary.Add(workspaces[i].Label, new Dictionary<string, bool>());
                }

                try
                {
                    IEnumerable<IUserIgnore> userIgnores = VaultManager.GetVault(workspaces[i].Name).Ignores.GetUserIgnores();

                    var ignores = userIgnores.ToList();

                    Dictionary<string, bool> userPatternDict = new Dictionary<string, bool>();

                    for (int j = 0; j < ignores.Count; j++)
                    {
                        // When a pattern appears more than once, the first entry's Active flag is
                        // kept. When two workspaces share a label, the later one's patterns
                        // replace the earlier one's.
                        if (!userPatternDict.ContainsKey(ignores[j].Pattern))
                        {
                            userPatternDict.Add(ignores[j].Pattern, ignores[j].Active);
                        }
                    }

                    userWorkspaceIgnordDictionary[workspaces[i].Label] = userPatternDict;

                }
                catch (Exception)
                {
                   
                }
            }

            _GuiInterface.AddQuickIgnores(userWorkspaceIgnordDictionary);
        }

        private void RemoveQuickIgnores(string workspaceToRemove)
        {
            // Entries are removed by workspace label, the same key that AddQuickIgnores uses.
            _GuiInterface.RemoveQuickIgnores(workspaceToRemove);
        }
    }
}
