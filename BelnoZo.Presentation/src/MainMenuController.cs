/*
 * Drives the main menu: it turns the state of workspaces, ACLs and accounts into enable and
 * visibility flags on the IMainMenu view, and turns menu clicks into dialogs, browser pages or
 * workspace actions. initialise wires the view's click events, and the load handler computes the
 * first set of flags, then subscribes to the three factories' update and delete events so the same
 * Get helpers recompute flags whenever data changes. The closed handler detaches the factory
 * subscriptions made in load and the view events made in initialise. The flag logic lives in the
 * Get helpers near the end, which query the factories at call time and keep no state of their own.
 */
namespace BelnoZo.Presentation
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Collections.Generic;
    using DaldeNor;
    using ErrorHandling;
    using Utilities;
    using Utilities.Service;
    using Logging;
    using Sync;
    using BelnoZo.Business;
    using BelnoZo.Branding;
    using BelnoZo.Presentation.Interfaces;
    using BelnoZo.Presentation.FormInfo;
    using System.Linq;

    public class MainMenuController : BaseController<IMainMenu, FormInfo.FormInfo>
    {
        /// <summary>
        /// One static logger is shared by every instance; disconnectFileservers_Clicked and the
        /// load handler write failures to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(MainMenuController));

        #region Public functions
        public MainMenuController(IMainMenu pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public MainMenuController(IMainMenu pGuiInterface, FormInfo.FormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }
        #endregion Public functions

        #region Private functions
        /// <summary>
        /// Fetches the singleton from getInstance on every access rather than caching it, and is
        /// static so the static Get helpers below can use it too; inside this class the bare name
        /// WorkspaceFactory refers to this property.
        /// </summary>
        private static BelnoZo.Business.WorkspaceFactory WorkspaceFactory
        {
            get { return BelnoZo.Business.WorkspaceFactory.getInstance(); }
        }

        /// <summary>
        /// Only the view's own events are attached here; the factory events are attached later in
        /// the load handler, so no factory callbacks reach the view before it has loaded.
        /// </summary>
        protected override void initialise()
        {
            MyGui.load += _GuiInterface_load;

            MyGui.aboutDorneVioClicked += aboutDorneVio_Clicked;
            MyGui.addAccountClicked += addAccount_Clicked;
            MyGui.connectAllFileserversClicked += connectAllFileservers_Clicked;
            MyGui.disconnectAllFileserversClicked += disconnectFileservers_Clicked;
            MyGui.logonLogoffClicked += logonLogoff_Clicked;
            MyGui.myDorneVioClicked += _GuiInterface_myDorneVioClicked;
            MyGui.newFileserverClicked += newFileserver_Clicked;
            MyGui.dorneVioHomePageClicked += dorneVioHomePage_Clicked;
            MyGui.dorneVioSupportClicked += dorneVioSupport_Clicked;
            MyGui.optionsClicked += _GuiInterface_optionsClicked;
            MyGui.serviceSetupClicked += _GuiInterface_serviceSetupClicked;
            MyGui.purchaseClicked += purchase_Clicked;
            MyGui.removeAccountClicked += removeAccount_Clicked;
            MyGui.syncAllFileserversClicked += syncAllFileservers_Clicked;
            MyGui.theftGuardClicked += _GuiInterface_theftGuardClicked;
            MyGui.closed += _GuiInterface_closed;
            MyGui.exitClicked += exit_Clicked;
        }

        /// <summary>
        /// Undoes both rounds of subscription: the factory handlers added in the load handler and
        /// the view handlers added in initialise, so the factories stop calling into a closed view.
        /// </summary>
        void _GuiInterface_closed(IForm sender)
        {
            WorkspaceFactory.ObjectsUpdated -= WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.ObjectsDeleted -= WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.AllObjectsDeleted -= WorkspaceFactory_AllObjectsDeleted;

            AclFactory.ObjectsUpdated -= AclFactory_ObjectsUpdated;
            AclFactory.ObjectsDeleted -= AclFactory_ObjectsDeleted;
            AclFactory.AllObjectsDeleted -= AclFactory_AllObjectsDeleted;

            AccountFactory.ObjectsUpdated -= AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted -= AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted -= AccountFactory_AllObjectsDeleted;

            MyGui.load -= _GuiInterface_load;

            MyGui.aboutDorneVioClicked -= aboutDorneVio_Clicked;
            MyGui.addAccountClicked -= addAccount_Clicked;
            MyGui.connectAllFileserversClicked -= connectAllFileservers_Clicked;
            MyGui.disconnectAllFileserversClicked -= disconnectFileservers_Clicked;
            MyGui.logonLogoffClicked -= logonLogoff_Clicked;
            MyGui.myDorneVioClicked -= _GuiInterface_myDorneVioClicked;
            MyGui.newFileserverClicked -= newFileserver_Clicked;
            MyGui.dorneVioHomePageClicked -= dorneVioHomePage_Clicked;
            MyGui.dorneVioSupportClicked -= dorneVioSupport_Clicked;
            MyGui.optionsClicked -= _GuiInterface_optionsClicked;
            MyGui.serviceSetupClicked -= _GuiInterface_serviceSetupClicked;
            MyGui.purchaseClicked -= purchase_Clicked;
            MyGui.removeAccountClicked -= removeAccount_Clicked;
            MyGui.syncAllFileserversClicked -= syncAllFileservers_Clicked;
            MyGui.theftGuardClicked -= _GuiInterface_theftGuardClicked;
            MyGui.closed -= this._GuiInterface_closed;
            MyGui.exitClicked -= exit_Clicked;
        }

        /// <summary>
        /// Pushes the initial menu state into the view, then starts listening for changes that keep
        /// that state current.
        /// </summary>
        public void _GuiInterface_load()
        {
            // All six flags are computed before any setter runs, so an exception in a helper
            // leaves the view untouched rather than half-updated.
            try
            {
                bool workspacesDisconnected = GetWorkspacesDisconnected();
                bool workspacesConnected = GetWorkspacesConnected();
                bool workspacesSyncable = GetWorkspacesSyncable();
                bool activationEnabled = GetActivationEnabled();
                bool workspacesInitialized = GetWorkspacesInitialized();
                bool hasAccounts = GetHasAccounts();

                MyGui.SetHideAddAccount(Settings.SingleAccountMode);
                MyGui.SetHideLogonLogOffAccount(false);
                MyGui.SetHideAccountsInMenu(Settings.HideAccountsInMenu);
                MyGui.SetWorkspacesInitialized(workspacesInitialized);
                MyGui.SetWorkspaceActivationEnabled(activationEnabled);
                // Creating workspaces needs the setting switched on and at least one logged-on
                // account; having only accounts that are not logged on is not enough.
                MyGui.SetWorkspaceCreationEnabled(Settings.EnableWorkspaceCreation && GetLoggedOnAccountEmails().Any());
                MyGui.SetWorkspacesDisconnected(workspacesDisconnected);
                MyGui.SetWorkspacesConnected(workspacesConnected);
                MyGui.SetWorkspacesSyncable(workspacesSyncable);
                MyGui.SetLoggedOnAccounts(GetAccountEmails());
                MyGui.SetHasAccounts(hasAccounts);
            }
            catch (Exception ex)
            {
                // Failures are written to the console and to the log, and execution goes on past
                // the catch, so the update handler and factory subscriptions below are still
                // attached even when the initial state could not be read.
                Console.WriteLine("Exception in loading MainMenuController: " + ex.Message);
                Console.WriteLine("\t" + ex.StackTrace);

                log.Error("Exception in loading the MainMenuController");
                log.Error(ex.Message);
                log.Info(ex.StackTrace);
            }

            // Restricts the menu to Exit when a forced version is newer than this client, nobody
            // is logged on, and the deadline is missing or negative. Example: force 2.0, client
            // 1.5, no logged-on accounts, deadline null gives exit-only; the same with deadline 3
            // falls through to SetExitOnly(false).
            UpdaterTask.completed += delegate(bool pUpdatesAvailable, System.Version pForceVersion, System.Version pAvailableVersion, int? pDeadline)
            {
                if ((pForceVersion > Settings.ClientVersion) && (AccountFactory.getLoggedOnAccounts().Count == 0))
                {
                    if ((pDeadline.HasValue == false) || (pDeadline < 0))
                    {
                        MyGui.SetExitOnly(true);
                        return;
                    }
                }
                // Any other outcome clears exit-only, so a later completed event can lift a
                // restriction set by an earlier one.
                MyGui.SetExitOnly(false);
            };
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;

            AclFactory.ObjectsUpdated += AclFactory_ObjectsUpdated;
            AclFactory.ObjectsDeleted += AclFactory_ObjectsDeleted;
            AclFactory.AllObjectsDeleted += AclFactory_AllObjectsDeleted;

            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;
        }

        /// <summary>
        /// With no ACLs left there can be nothing pending to activate, so the flag is cleared
        /// without querying.
        /// </summary>
        private void AclFactory_AllObjectsDeleted()
        {
            MyGui.SetWorkspaceActivationEnabled(false);
        }

        /// <summary>
        /// A partial ACL change may or may not remove the last pending entry, so activation is
        /// recomputed across all workspaces instead.
        /// </summary>
        void AclFactory_ObjectsDeleted(List<Acl> arrObjects)
        {
            bool activationEnabled = GetActivationEnabled();
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
        }

        void AclFactory_ObjectsUpdated(List<Acl> arrObjects)
        {
            bool activationEnabled = GetActivationEnabled();
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
        }

        /// <summary>
        /// With every account gone, all account-dependent items are reset directly: no activation,
        /// an empty account list, no accounts and no workspace creation.
        /// </summary>
        private void AccountFactory_AllObjectsDeleted()
        {
            MyGui.SetWorkspaceActivationEnabled(false);
            MyGui.SetLoggedOnAccounts(new List<string>());
            MyGui.SetHasAccounts(false);
            MyGui.SetWorkspaceCreationEnabled(false);
        }

        /// <summary>
        /// Activation depends on ACLs of logged-on accounts, so account changes recompute it along
        /// with the account list and the creation flag.
        /// </summary>
        void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            bool activationEnabled = GetActivationEnabled();
            bool hasAccounts = GetHasAccounts();
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
            MyGui.SetLoggedOnAccounts(GetAccountEmails());
            MyGui.SetHasAccounts(hasAccounts);

            MyGui.SetWorkspaceCreationEnabled(Settings.EnableWorkspaceCreation && GetLoggedOnAccountEmails().Any());
        }

        void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            bool activationEnabled = GetActivationEnabled();
            bool hasAccounts = GetHasAccounts();
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
            MyGui.SetHasAccounts(hasAccounts);
            MyGui.SetLoggedOnAccounts(GetAccountEmails());
            MyGui.SetWorkspaceCreationEnabled(Settings.EnableWorkspaceCreation && GetLoggedOnAccountEmails().Any());
        }

        /// <summary>
        /// With no workspaces left, each workspace flag is false, so all five are cleared without
        /// asking the factory.
        /// </summary>
        private void WorkspaceFactory_AllObjectsDeleted()
        {
            MyGui.SetWorkspacesInitialized(false);
            MyGui.SetWorkspaceActivationEnabled(false);
            MyGui.SetWorkspacesDisconnected(false);
            MyGui.SetWorkspacesConnected(false);
            MyGui.SetWorkspacesSyncable(false);
        }

        /// <summary>
        /// Deleting some workspaces can change every workspace flag, so all five are recomputed and
        /// pushed.
        /// </summary>
        void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            bool workspacesDisconnected = GetWorkspacesDisconnected();
            bool activationEnabled = GetActivationEnabled();
            bool workspacesInitialized = GetWorkspacesInitialized();
            bool workspacesConnected = GetWorkspacesConnected();
            bool workspacesSyncable = GetWorkspacesSyncable();

            MyGui.SetWorkspacesInitialized(workspacesInitialized);
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
            MyGui.SetWorkspacesDisconnected(workspacesDisconnected);
            MyGui.SetWorkspacesConnected(workspacesConnected);
            MyGui.SetWorkspacesSyncable(workspacesSyncable);
        }

        /// <summary>
        /// Same refresh as for deletion, since an update may move a workspace between sync states.
        /// </summary>
        void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            bool workspacesDisconnected = GetWorkspacesDisconnected();
            bool activationEnabled = GetActivationEnabled();
            bool workspacesInitialized = GetWorkspacesInitialized();
            bool workspacesConnected = GetWorkspacesConnected();
            bool workspacesSyncable = GetWorkspacesSyncable();

            MyGui.SetWorkspacesInitialized(workspacesInitialized);
            MyGui.SetWorkspaceActivationEnabled(activationEnabled);
            MyGui.SetWorkspacesDisconnected(workspacesDisconnected);
            MyGui.SetWorkspacesConnected(workspacesConnected);
            MyGui.SetWorkspacesSyncable(workspacesSyncable);
        }
        #endregion Private functions

        #region Private GUI eventry
        void _GuiInterface_optionsClicked()
        {
            Show(new DashboardSettingsFormInfo());
        }

        private void _GuiInterface_serviceSetupClicked()
        {
            // Looks up the installed service by the brand's app name followed by "SyncService";
            // its path is preferred over the bundled executable.
            ServiceInfo si = new ServiceInfo(BrandSettings.AppName + "SyncService");
            Process p = new Process();

            // Passwords are stored before the process exits, while the in-memory accounts still
            // hold them.
            RememberMeAllLoggedOnAccounts();

            String startpath = "";
            if (si.IsInstalled)
                startpath = si.Path;

            if (string.IsNullOrEmpty(startpath))
            {
                // The relative path is resolved against the current working directory; if neither
                // source yields a file, startpath stays empty.
                FileInfo fi = new FileInfo("../Service/Service.windows.exe");
                if (fi.Exists)
                    startpath = fi.FullName;
            }
            try
            {
                // Failures in cancelling work or in starting the service are swallowed, so the
                // application reaches Exit(0) whatever happened; with an empty FileName,
                // Process.Start throws and that catch absorbs it.
                Singleton<CriticalCancelationManager>.Instance.CancellAll(new CancellationInfo("Menu controller", "Start service"));
            }
            catch
            {
            }
            try
            {
                p.StartInfo.FileName = startpath;
                p.Start();
            }
            catch
            {
            }
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Goes over every account from GetAll, not only logged-on ones, and stores the password
        /// for those using email and password that allow remembering it.
        /// </summary>
        private void RememberMeAllLoggedOnAccounts()
        {
            // The loop runs over a copy of the list, so changes to the factory's collection during
            // RememberPassword do not affect the enumeration.
            foreach (BelnoZo.Business.Account a in new List<BelnoZo.Business.Account>(AccountFactory.GetAll()))
            {
                if ((a.AuthMethod == Accounts.AuthMethod.EmailAndPassword) && a.AllowRememberPassword)
                {
                    LogonController.RememberPassword(a, a.Password);
                }
            }
        }

        void _GuiInterface_theftGuardClicked()
        {
            // AskProxyCredentials is switched on before each user-started action here: theft
            // guard, adding an account, syncing and connecting.
            Settings.AskProxyCredentials = true;
            Show(new TheftGuardSettingsFormInfo(false, string.Empty, false));
        }

        void _GuiInterface_myDorneVioClicked()
        {
            BrowseTo(Settings.MyDorneVioUrl);
        }

        private void addAccount_Clicked()
        {
            // In single-account mode the click does nothing, which matches load hiding the Add
            // Account item under the same setting.
            if (!Settings.SingleAccountMode)
            {
                Settings.AskProxyCredentials = true;
                GUIManager.show(new AddAccountWizardFormInfo());
            }
        }

        private void syncAllFileservers_Clicked()
        {
            log.Info("User clicked Sync All Fileservers in MainMenu");

            Settings.AskProxyCredentials = true;
            // Only initialized workspaces are synced, one Syncer.sync call each, in the order the
            // factory returns them.
            foreach (Workspace wp in WorkspaceFactory.getInitialized())
            {
                Syncer.sync(wp);
            }
        }

        private void connectAllFileservers_Clicked()
        {
            Settings.AskProxyCredentials = true;
            WorkspaceTask.getInstance().ConnectAll();
        }

        private void removeAccount_Clicked(string pEmail)
        {
            GUIManager.show(new RemoveAccountFormInfo(AccountFactory.getByEmail(pEmail)));
        }

        private void purchase_Clicked(string pEmail)
        {
            BelnoZo.Business.Account account = AccountFactory.getByEmail(pEmail);

            // BuyWorkspaceUrl is used as a format string: slot {0} gets the value Crypter.MD5
            // returns for the email joined to the password, and slot {1} gets the email.
            Browser.go(String.Format(Settings.BuyWorkspaceUrl, Crypter.MD5(account.Email + account.Password), account.Email));
        }

        private void dorneVioSupport_Clicked()
        {
            BrowseTo(Settings.CustomerSupportUrl);
        }

        private void logonLogoff_Clicked()
        {
            Show(new LogonFormInfo());
        }

        private void gettingStarted_Clicked()
        {
            Browser.go(Settings.WebHelpUrl);
        }

        private void exit_Clicked()
        {
            ExitApplication(true);
        }

        private void disconnectFileservers_Clicked()
        {
            // Each workspace has its own try block, so one failed disconnect is logged and the
            // remaining workspaces are still processed.
            List<Workspace> initializedVaults = WorkspaceFactory.getInitialized();
            if (initializedVaults.Any())
            {
                foreach (Workspace v in initializedVaults)
                {
                    try
                    {
                        // AutoReConnect is cleared before disconnecting, with
                        // DisconnectedByTheUser as the state, so the workspace is not brought back
                        // automatically.
                        v.AutoReConnect = false;
                        WorkspaceTask.getInstance().Disconnect(v,SyncState.DisconnectedByTheUser);
                    }
                    catch (Exception ex)
                    {
                        log?.Error("Failed disconnecting vault " + v.Label + " (" + v.Name + ") on user requested Disconnect All:", ex);
                    }
                }
            }
        }

        private void aboutDorneVio_Clicked()
        {
            Show(new AboutFormInfo());
        }

        private void dorneVioHomePage_Clicked()
        {
            BrowseTo(Settings.HomePageUrl);
        }

        private void newFileserver_Clicked()
        {
            this.Show(new CreateWorkspaceFormInfo());
        }
        #endregion Private GUI eventry


        #region Logic functions
        /// <summary>
        /// True when some workspace has at least one ACL, for a logged-on account, in state Pending
        /// or AllowednotCreated; the loop stops at the first hit. Example: three workspaces, the
        /// first throws, the second has 0 + 1 such ACLs, giving true without checking the third.
        /// </summary>
        private bool GetActivationEnabled()
        {
            //If we cannot open drives. Then we should count as disabeled
            if (BelnoZo.Business.Settings.DriveMappingBlocksFileserverOperations)
            {
                // When drive mapping blocks fileserver operations, activation is reported off
                // without looking at any ACL.
                return false;
            }

            List<Workspace> vaults = WorkspaceFactory.GetAll();
            bool activationEnabled = false;
            for (int i = 0; i < vaults.Count; i++)
            {
                try
                {
                    Workspace v = vaults[i];
                    if (AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Pending, v).Count +
                        AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.AllowednotCreated, v).Count > 0)
                    {
                        activationEnabled = true;
                        break;
                    }
                }
                catch (Exception exception)
                {
                    // A failing workspace is reported and skipped, so one bad entry cannot hide
                    // activatable workspaces after it.
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.VaultCouldNotBeActivated, "Exception in MainMenuController when looking over a collection of Workspaces.", exception);
                }
            }
            return activationEnabled;
        }

        static bool GetWorkspacesDisconnected()
        {
            // Adds up the initialized workspaces in each of the five disconnected states; any
            // count above zero makes the disconnected flag true.
            int listcount = WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedByTheUser).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedDueToInvalidCredentials).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedDueToUnavailability).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.UnintendedDisconnection).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedInSafeMode).Count;

            bool workspacesDisconnected = false;
            if (listcount > 0)
            {
                workspacesDisconnected = true;
            }
            return workspacesDisconnected;
        }

        static bool GetWorkspacesConnected()
        {
            // Counts the same five disconnected states, then compares with all initialized
            // workspaces: any difference means some initialized workspace is in another state.
            // Example: four initialized, one disconnected gives 1 != 4, so true; with none
            // initialized both counts are 0, so false.
            int listcount = WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedByTheUser).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedDueToInvalidCredentials).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedDueToUnavailability).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.UnintendedDisconnection).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedInSafeMode).Count;
            bool workspacesConnected = false;
            if (listcount != WorkspaceFactory.getInitialized().Count)
            {
                workspacesConnected = true;
            }
            return workspacesConnected;
        }

        static bool GetWorkspacesSyncable()
        {
            // Syncable covers eight states, including DisconnectedByTheUser and
            // DisconnectedDueToInvalidCredentials; a workspace in one of those two counts as both
            // disconnected and syncable.
            int listcount = WorkspaceFactory.getInitializedBySyncState(SyncState.Syncing).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.Idle).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.PausedByUser).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DetectingChanges).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.Preparing).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.RealTimeSync).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedByTheUser).Count +
                WorkspaceFactory.getInitializedBySyncState(SyncState.DisconnectedDueToInvalidCredentials).Count;

            bool workspacesSyncable = false;
            if (listcount > 0)
            {
                workspacesSyncable = true;
            }
            return workspacesSyncable;
        }

        public static bool GetHasAccounts()
        {
            // Public and static, reading the account singleton directly, so it can be called
            // without a controller instance.
            return BelnoZo.Business.AccountFactory.getInstance().GetAll().Any();
        }

        static bool GetWorkspacesInitialized()
        {
            bool workspacesInitialized = false;
            if (WorkspaceFactory.getInitialized().Count > 0)
            {
                workspacesInitialized = true;
            }
            return workspacesInitialized;
        }

        /// <summary>
        /// Returns every account's email, logged on or not, sorted case-insensitively in the
        /// current culture, so an email starting with "A" comes before one starting with "b".
        /// </summary>
        private List<string> GetAccountEmails()
        {
            return BelnoZo.Business.AccountFactory.getInstance().GetAll()
                    .Select(a => a.Email)
                    .OrderBy(e => e, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
        }

        /// <summary>
        /// Holds logged-on accounts only, in the same order; the load and account handlers use it
        /// just to test whether any exist.
        /// </summary>
        private List<string> GetLoggedOnAccountEmails()
        {
            return AccountFactory.getLoggedOnAccounts()
                    .Select(a => a.Email)
                    .OrderBy(e => e, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
        }

        #endregion Logic functions
    }
}
