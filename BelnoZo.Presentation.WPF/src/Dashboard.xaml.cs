/*
 * Implements the dashboard window as a thin view. Each IDashboard call from the presenter is
 * forwarded to one DashboardViewModel, which is also the window's DataContext. Clicks on menus,
 * context menus, hyperlinks and workspace rows become the public events, usually carrying the Name
 * or Label of the workspace bound to the clicked element. Dates reach the view model only as
 * strings already formatted with the current Windows user's short patterns. Once loaded, the
 * window also animates changes in its content size: it switches SizeToContent to Manual while a
 * 0.2 second animation runs, and the completion handlers restore it.
 */
using DaldeNor;
using Utilities;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : BaseWindow, IDashboard
    {
        #region Class members

        /// <summary>
        /// Created in the constructor and never replaced. The IDashboard setters and the hover and
        /// toggle handlers write into it, and the XAML bindings read it through DataContext.
        /// </summary>
        private DashboardViewModel          _vwmDashboard;
        /// <summary>
        /// Height animation now running, or null when none is. BaseWindow_SizeChanged starts a new
        /// one only while this is null, and objAnimationHeight_Completed sets it back to null.
        /// </summary>
        private DoubleAnimation             _aniHeight;
        /// <summary>
        /// Width animation now running, or null when none is. It works like _aniHeight and is
        /// cleared by objAnimationWidth_Completed.
        /// </summary>
        private DoubleAnimation             _aniWidth;
        /// <summary>
        /// Stays false until the Loaded event, so sizing during the first layout jumps straight to
        /// the content size instead of animating.
        /// </summary>
        private bool                        _boolAnimationAllowed;

        #endregion

        #region Constructors

        public Dashboard()
        {
            // DataContext is assigned before InitializeComponent, so bindings created while the
            // XAML loads resolve against the view model at once.
            _vwmDashboard = new DashboardViewModel();
            DataContext = _vwmDashboard;

            // Both animation fields start null, which BaseWindow_SizeChanged reads as no animation
            // in progress.
            _aniWidth = null;
            _aniHeight = null;
            _boolAnimationAllowed = false;

            InitializeComponent();
        }

        #endregion

        private void DashboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // From here on, content-driven size changes are animated by BaseWindow_SizeChanged.
            _boolAnimationAllowed = true;
        }

        #region Event handlers

        /// <summary>
        /// Events raised to the presenter. ClickEventHandler events carry no data. Events of
        /// genericEventHandler types carry the values noted at each place they are raised: a
        /// workspace Name or Label, an account string, or a flag.
        /// </summary>
        public event ClickEventHandler newFileserverClicked;
        public event ClickEventHandler addAccountClicked;
        public event genericEventHandler<string> purchaseClicked;
        public event ClickEventHandler syncAllFileserversClicked;
        public event ClickEventHandler connectAllFileserversClicked;
        public event ClickEventHandler disconnectAllFileserversClicked;
        public event ClickEventHandler dorneVioSupportClicked;
        public event ClickEventHandler dorneVioHomePageClicked;
        public event ClickEventHandler aboutDorneVioClicked;
        public event ClickEventHandler optionsClicked;
        public event ClickEventHandler serviceSetupClicked;
        public event ClickEventHandler exitClicked;
        public event ClickEventHandler myDorneVioClicked;
        public event ClickEventHandler theftGuardClicked;
        public event genericEventHandler<string> removeAccountClicked;
        public event ClickEventHandler logonLogoffClicked;
        public event genericEventHandler<string> accountPurchaseClicked;
        public event genericEventHandler<string> workspaceOpenClicked;
        public event genericEventHandler<string> workspaceOpenWebInterfaceClicked;
        public event genericEventHandler<string> workspaceRetryClicked;
        public event genericEventHandler<string> workspaceGetHelpClicked;
        public event genericEventHandler<string> workspaceInviteGuestsClicked;
        public event genericEventHandler<string> workspaceUsersAndPermissionsClicked;
        public event genericEventHandler<string> workspaceRemoveClicked;
        public event genericEventHandler<string> workspaceRenameClicked;
        public event genericEventHandler<string> workspaceSuspendClicked;
        public event genericEventHandler<string> workspaceManageIgnoresClicked;
        public event genericEventHandler<string> workspaceHandleSyncProblemsClicked;
        public event genericEventHandler<string> workspaceHandleQuotaExceededClicked;
        public event genericEventHandler<string, string> workspaceImportAsSyncedVaultClicked;
        public event genericEventHandler<string, string> workspaceMainImportClicked;
        public event genericEventHandler<string, string> workspaceImportAsSyncedFolderClicked;
        public event genericEventHandler<string, string> workspaceImportAsWebDriveClicked;
        public event genericEventHandler<string> workspaceSyncNowClicked;
        public event genericEventHandler<string> workspaceConnectClicked;
        public event genericEventHandler<string> workspaceDisconnectClicked;
        public event genericEventHandler<string> workspaceShowActivityLogClicked;
        public event genericEventHandler<string> workspacePropertiesClicked;
        public event genericEventHandler<string> workspaceManageExternalClientAccessClicked;
        public event genericEventHandler<string, bool, string> workspaceToggleIgnoreClicked;
        public event genericEventHandler<bool> showHideUnimportedVaultsClicked;
        public event genericEventHandler ImportWorkspacedClicked;

        /// <summary>
        /// Plain menu items raise their event with no arguments. Because of the null-conditional
        /// Invoke, nothing happens when no one has subscribed.
        /// </summary>
        private void mniAboutDorneVio_Click(object sender, RoutedEventArgs e)
        {
            aboutDorneVioClicked?.Invoke();
        }

        private void mniDorneVioHomePage_Click(object sender, RoutedEventArgs e)
        {
            dorneVioHomePageClicked?.Invoke();
        }

        private void mniDorneVioSupport_Click(object sender, RoutedEventArgs e)
        {
            dorneVioSupportClicked?.Invoke();
        }

        private void mniOptions_Click(object sender, RoutedEventArgs e)
        {
            optionsClicked?.Invoke();
        }

        private void mniServiceSetup_Click(object sender, RoutedEventArgs e)
        {
            serviceSetupClicked?.Invoke();
        }

        private void mniMyDorneVio_Click(object sender, RoutedEventArgs e)
        {
            myDorneVioClicked?.Invoke();
        }

        private void mniTheftGuard_Click(object sender, RoutedEventArgs e)
        {
            theftGuardClicked?.Invoke();
        }

        private void mniDisconnectAllFileservers_Click(object sender, RoutedEventArgs e)
        {
            disconnectAllFileserversClicked?.Invoke();
        }

        /// <summary>
        /// This item raises two events in order: connectAllFileserversClicked first, then
        /// syncAllFileserversClicked. Subscribers therefore see the connect request before the sync
        /// request.
        /// </summary>
        private void mniSyncAllVaults_Click(object sender, RoutedEventArgs e)
        {
            connectAllFileserversClicked?.Invoke();
            syncAllFileserversClicked?.Invoke();
        }

        private void mniNewFileserver_Click(object sender, RoutedEventArgs e)
        {
            newFileserverClicked?.Invoke();
        }

        private void mniAddAccount_Click(object sender, RoutedEventArgs e)
        {
            addAccountClicked?.Invoke();
        }

        /// <summary>
        /// Opens the button's own ContextMenu on a normal click, anchored below the button. Marking
        /// the event handled stops the click from bubbling to parent elements. A sender that is not
        /// a Button leaves the event unhandled.
        /// </summary>
        private void btnWorkspaceContextMenu_Click(object sender, RoutedEventArgs e)
        {
            Button objSender = sender as Button;
            if (objSender != null)
            {
                objSender.ContextMenu.PlacementTarget = objSender;
                objSender.ContextMenu.Placement = PlacementMode.Bottom;
                objSender.ContextMenu.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Context menu items inherit the DataContext of the workspace row. When the sender is a
        /// MenuItem bound to a DashboardWorkspaceViewModel, its Name is raised; otherwise the click
        /// does nothing. The other mniContext handlers below follow the same pattern.
        /// </summary>
        private void mniContextOpen_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceOpenClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        /// <summary>
        /// Hyperlink inside a workspace row. It raises the main import request with both the
        /// workspace's Name and its display Label.
        /// </summary>
        private void MainImportVault_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink buttonLink && buttonLink.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceMainImportClicked?.Invoke(vwmWorkspace.Name, vwmWorkspace.Label);
            }
        }

        /// <summary>
        /// Passes the Label rather than the Name, as mniContextHandleSyncProblems_Click and
        /// mniContextRename_Click also do. Subscribers to these two events receive label text.
        /// </summary>
        private void HandleSyncProblems_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink link && link.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceHandleSyncProblemsClicked?.Invoke(vwmWorkspace.Label);
            }
        }

        /// <summary>
        /// The help hyperlink and the help context menu item both raise workspaceGetHelpClicked
        /// with the Name, so both routes reach the same subscriber.
        /// </summary>
        private void WorkspaceHelp_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink link && link.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceGetHelpClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextOpenWebInterface_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceOpenWebInterfaceClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextRetry_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceRetryClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextGetHelp_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceGetHelpClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextInviteGuests_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceInviteGuestsClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextUsersAndPermissions_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceUsersAndPermissionsClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextRemove_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceRemoveClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        /// <summary>
        /// Rename is raised with the workspace's current Label, not its Name.
        /// </summary>
        private void mniContextRename_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceRenameClicked?.Invoke(vwmWorkspace.Label);
            }
        }

        private void mniContextSuspend_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceSuspendClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        /// <summary>
        /// Ignore submenu items are bound to IgnoreMenuItem objects instead of the workspace view
        /// model, so the vault is taken from their VaultName.
        /// </summary>
        private void mniContextManageIgnores_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is IgnoreMenuItem vwmWorkspace)
            {
                workspaceManageIgnoresClicked?.Invoke(vwmWorkspace.VaultName);
            }
        }

        /// <summary>
        /// Raises the item's current Active flag unchanged, together with its Ignore string and
        /// VaultName. Choosing the new state is left to the subscriber, which can report the result
        /// back through SetIgnoreActiveStatus.
        /// </summary>
        private void mniContextIgnoredFile_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardIgnoreFileViewModel vwmIgnoreFile)
            {
                workspaceToggleIgnoreClicked?.Invoke(vwmIgnoreFile.Ignore, vwmIgnoreFile.Active, vwmIgnoreFile.VaultName);
            }
        }

        private void mniContextHandleSyncProblems_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceHandleSyncProblemsClicked?.Invoke(vwmWorkspace.Label);
            }
        }

        /// <summary>
        /// Each of the three import variants sends both the Name and the Label of the workspace, in
        /// that order.
        /// </summary>
        private void mniContextImportAsSyncedVault_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem objSender && objSender.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceImportAsSyncedVaultClicked?.Invoke(vwmWorkspace.Name, vwmWorkspace.Label);
            }
        }

        private void mniContextImportAsWebDrive_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem objSender && objSender.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceImportAsWebDriveClicked?.Invoke(vwmWorkspace.Name, vwmWorkspace.Label);
            }
        }

        private void mniContextImportAsSyncedFolder_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem objSender && objSender.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceImportAsSyncedFolderClicked?.Invoke(vwmWorkspace.Name, vwmWorkspace.Label);
            }
        }

        private void mniContextSyncNow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceSyncNowClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextConnect_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceConnectClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextDisconnect_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceDisconnectClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextShowActivityLog_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceShowActivityLogClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextProperties_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspacePropertiesClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        private void mniContextManageExternalClientAccess_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceManageExternalClientAccessClicked?.Invoke(vwmWorkspace.Name);
            }
        }

        /// <summary>
        /// The sender must be a MenuItem, but the account is read from e.OriginalSource, the item
        /// actually clicked. That item's Header, converted with ToString, is raised as the account
        /// string. When the header is a plain string, this is the text shown in the menu.
        /// </summary>
        private void mniRemoveAccount_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }
            if (e.OriginalSource is MenuItem menuItem)
            {
                removeAccountClicked?.Invoke(menuItem.Header.ToString());
            }
        }

        private void mniLogonLogoff_Click(object sender, RoutedEventArgs e)
        {
            logonLogoffClicked?.Invoke();
        }

        /// <summary>
        /// Double-clicking a workspace row raises the same event as the Open context menu item.
        /// Setting Handled stops the double click from reaching parent controls.
        /// </summary>
        private void lbiWorkspace_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is Control ctlControl &&
                ctlControl.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
            {
                workspaceOpenClicked?.Invoke(vwmWorkspace.Name);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks the logged-on account with the fewest trial days remaining and raises its Email.
        /// For example, accounts with 12 and 3 days left give the 3-day account. With no logged-on
        /// accounts, nothing is raised. The cast succeeds because the constructor set DataContext
        /// to the DashboardViewModel.
        /// </summary>
        private void lnkTrialPurchase_Click(object sender, RoutedEventArgs e)
        {
            DashboardAccountViewModel account = (DataContext as DashboardViewModel).LoggedOnAccounts.OrderBy(acc => acc.TrialDaysRemaining).FirstOrDefault();
            if (account == null) return;
            accountPurchaseClicked?.Invoke(account.Email);
        }
        #endregion

        #region IDashboard Members

        /// <summary>
        /// The trial expiry date becomes a date-only string for the current Windows user before it
        /// reaches the view model. pTrialDaysRemaining is passed as given and later decides which
        /// account lnkTrialPurchase_Click chooses.
        /// </summary>
        public void AddAccount(string pEmail, GUILogonState pLogonStatus, bool pTrialEnabled, 
            DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            string dateString = DateTimeToTrialExpiryDate(pTrialExpiryDate);
            _vwmDashboard.AddAccount(pEmail, pLogonStatus, pTrialEnabled, dateString, pTrialDaysRemaining, pShowPurchaseLink);
        }

        public void RemoveAccount(string pEmail)
        {
            _vwmDashboard.RemoveAccount(pEmail);
        }

        /// <summary>
        /// Forwards every workspace attribute unchanged except the last-update timestamp. That
        /// value is turned into the localized last-updated text by DateTimeToLastUpdatedOnString.
        /// </summary>
        public void AddWorkspace(string pEmail, string pLabel, string vaultName, string pDriveLetter, GUIImportType pImportType,
            GUISyncState pSyncState, DateTime pUpdateDStamp, byte pProgress, TimeSpan pTimeLeft, GUIWorkspaceInitializeState pInitializeState,
            bool pInvitesAllowed, bool pEnableManageExternalClientAccess, bool pRenameAllowed, bool pAllowSuspend, bool pHasSyncProblems)
        {
            _vwmDashboard.AddWorkspace(pEmail, pLabel, vaultName, pDriveLetter, pImportType, pSyncState, DateTimeToLastUpdatedOnString(pUpdateDStamp),
                pProgress, pTimeLeft, pInitializeState, pInvitesAllowed, pEnableManageExternalClientAccess, pRenameAllowed, pAllowSuspend, pHasSyncProblems);
        }

        /// <summary>
        /// Removes workspaces one at a time by vault name, in list order.
        /// </summary>
        public void RemoveWorkspaces(List<string> pVaultNames)
        {
            foreach (string vaultName in pVaultNames)
            {
                _vwmDashboard.RemoveWorkspace(vaultName);
            }
        }

        /// <summary>
        /// The owner is given as an account email, and the view model method that stores it is
        /// SetWorkspaceAccount.
        /// </summary>
        public void SetWorkspaceOwner(string pVaultName, string pEmail)
        {
            _vwmDashboard.SetWorkspaceAccount(pVaultName, pEmail);
        }

        public void SetWorkspaceSyncProgress(string pVaultName, byte pProgress)
        {
            _vwmDashboard.SetWorkspaceSyncProgress(pVaultName, pProgress);
        }

        public void SetWorkspaceImportType(string pVaultName, GUIImportType pType)
        {
            _vwmDashboard.SetWorkspaceImportType(pVaultName, pType);
        }
        /// <summary>
        /// Applies branding with fallbacks. A null or empty header color uses
        /// BrandSettings.BrandColor, and a null or empty link color uses an opaque medium gray.
        /// Missing, empty or undecodable header image bytes keep the header.png resource from the
        /// skin assembly.
        /// </summary>
        public void SetTheme(string pHeaderColor, string pLinkColor, byte[] pHeaderImageData)
        {
            string headerColorString = BrandSettings.BrandColor;
            if (!string.IsNullOrEmpty(pHeaderColor))
            {
                headerColorString = pHeaderColor;
            }
            _vwmDashboard.HeaderColor = headerColorString;

            string linkColorString = "#FF666666";
            if (!string.IsNullOrEmpty(pLinkColor))
            {
                linkColorString = pLinkColor;
            }
            _vwmDashboard.LinkColor = linkColorString;

            // The default image is built on every call, even when custom image data then replaces
            // it.
            BitmapImage defaultImage = new BitmapImage(new Uri("pack://application:,,,/BelnoZo.Presentation.WPF.Skin;Component/header.png"));
            BitmapImage themeImage = defaultImage;
            if (pHeaderImageData != null && pHeaderImageData.Length > 0)
            {
                // If decoding throws, the exception is dropped and themeImage still holds the
                // default image.
                try
                {
                    BitmapImage imgHeader = new BitmapImage();
                    using (MemoryStream stream = new MemoryStream(pHeaderImageData))
                    {
                        stream.Position = 0;
                        imgHeader.BeginInit();
                        imgHeader.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        // OnLoad makes the decoder read the whole stream during EndInit. This is
                        // what lets the MemoryStream be disposed at the end of the using block;
                        // without it, the bitmap would read from a closed stream later.
                        imgHeader.CacheOption = BitmapCacheOption.OnLoad;
                        imgHeader.UriSource = null;
                        imgHeader.StreamSource = stream;
                        imgHeader.EndInit();
                    }
                    // Freezing makes the bitmap read-only, so it can be used from threads other
                    // than the one that created it.
                    imgHeader.Freeze();
                    themeImage = imgHeader;
                }
                catch (Exception)
                {
                }
            }
            _vwmDashboard.HeaderImage = themeImage;
        }

        public void SetTheftGuardId(string pId)
        {
            _vwmDashboard.TheftGuardId = pId;
        }

        /// <summary>
        /// Write-only properties: the presenter sets them, and the values are then seen only
        /// through the view model's bindings.
        /// </summary>
        public bool AllowImporting
        {
            set { _vwmDashboard.AllowImporting = value; }
        }

        public bool AllowImportAsWebDrive
        {
            set { _vwmDashboard.AllowImportAsWebDrive = value; }
        }

        public bool AllowImportAsSynchronizedFolder
        {
            set { _vwmDashboard.AllowImportAsSynchronizedFolder = value; }
        }

        public void SetFileserverRemovalEnabled(bool pEnabled)
        {
            _vwmDashboard.FileserverRemovalEnabled = pEnabled;
        }

        /// <summary>
        /// The Hide setters invert their argument. For example, SetHideLogonLogOffAccount(true)
        /// sets LogonLogOffAccountVisible to false.
        /// </summary>
        public void SetHideLogonLogOffAccount(bool pValue)
        {
            _vwmDashboard.LogonLogOffAccountVisible = !pValue;
        }

        /// <summary>
        /// Inverted like SetHideLogonLogOffAccount: passing true hides the accounts in the menu.
        /// </summary>
        public void SetHideAccountsInMenu(bool pValue)
        {
            _vwmDashboard.AccountsInMenuVisible = !pValue;
        }   

        public void SetWorkspaceDriveLetter(string pVaultName, string pDriveLetter)
        {
            _vwmDashboard.SetWorkspaceDriveLetter(pVaultName, pDriveLetter);
        }

        public void SetWorkspaceLabel(string vaultName, string pNewLabel)
        {
            _vwmDashboard.SetWorkspaceLabel(vaultName, pNewLabel);
        }

        public void SetWorkspaceSyncStatus(string pVaultName, GUISyncState pSyncState)
        {
            _vwmDashboard.SetWorkspaceSyncStatus(pVaultName, pSyncState);
        }

        public void SetWorkspaceHasSyncProblems(string pVaultName, bool pHasSyncProblems)
        {
            _vwmDashboard.SetWorkspaceHasSyncProblems(pVaultName, pHasSyncProblems);
        }

        public void SetWorkspaceHasQuotaExceeded(string pName, bool pHasQuotaExceeded)
        {
            _vwmDashboard.SetQuotaExceeded(pName, pHasQuotaExceeded);
        }

        /// <summary>
        /// Uses the same formatting as AddWorkspace, so later updates show the same last-updated
        /// text format.
        /// </summary>
        public void SetWorkspaceLastUpdateDStamp(string pVaultName, DateTime pLastUpdateDStamp)
        {
            _vwmDashboard.SetWorkspaceLastUpdateDStamp(pVaultName, DateTimeToLastUpdatedOnString(pLastUpdateDStamp));
        }

        /// <summary>
        /// Inverted: passing true makes the add-account item invisible.
        /// </summary>
        public void SetHideAddAccount(bool pValue)
        {
            _vwmDashboard.AddAccountVisible = !pValue;
        }

        public void SetWorkspaceInitializeStatus(string pVaultName, GUIWorkspaceInitializeState pInitializeState)
        {
            _vwmDashboard.SetWorkspaceInitializeStatus(pVaultName, pInitializeState);
        }

        public void SetWorkspaceTimeLeft(string pVaultName, TimeSpan pTimeLeft)
        {
            _vwmDashboard.SetWorkspaceTimeLeft(pVaultName, pTimeLeft);
        }

        public void SetAccountLogonStatus(string pEmail, GUILogonState pLogonStatus)
        {
            _vwmDashboard.SetAccountLogonStatus(pEmail, pLogonStatus);
        }

        public void SetWorkspaceAccess(string pVaultName, bool pInvitesAllowed, bool pRenameAllowed)
        {
            _vwmDashboard.SetWorkspaceAccess(pVaultName, pInvitesAllowed, pRenameAllowed);
        }

        public void SetWorkspaceActivationEnabled(bool pEnabled)
        {
            _vwmDashboard.WorkspaceActivationEnabled = pEnabled;
        }

        public void SetWorkspaceCreationEnabled(bool pEnabled)
        {
            _vwmDashboard.WorkspaceCreationEnabled = pEnabled;
        }

        public void SetWorkspacesDisconnected(bool pDisconnected)
        {
            _vwmDashboard.WorkspacesDisconnected = pDisconnected;
        }

        public void SetWorkspacesConnected(bool pConnected)
        {
            _vwmDashboard.WorkspacesConnected = pConnected;
        }

        public void SetWorkspacesSyncable(bool pSyncable)
        {
            _vwmDashboard.WorkspacesSyncable = pSyncable;
        }

        /// <summary>
        /// Ignore entries are identified here by their Ignore text together with the vault name.
        /// RemoveIgnoreFile and SetIgnoreActiveStatus pass the same pair.
        /// </summary>
        public void AddIgnoreFile(string pIgnore, bool pActive, string pVaultName)
        {
            _vwmDashboard.AddIgnoreFile(pIgnore, pActive, pVaultName);
        }

        public void RemoveIgnoreFile(string pIgnore, string pVaultName)
        {
            _vwmDashboard.RemoveIgnoreFile(pIgnore, pVaultName);
        }

        public void SetIgnoreActiveStatus(string pIgnore, bool pActive, string pVaultName)
        {
            _vwmDashboard.SetIgnoreActiveStatus(pIgnore, pActive, pVaultName);
        }

        public void SetComputerDescription(string pDescription)
        {
            _vwmDashboard.ComputerDescription = pDescription;
        }

        /// <summary>
        /// Uses the same date conversion as AddAccount; the account is identified by pEmail.
        /// </summary>
        public void SetTrialInfo(string pEmail, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            string dateString = DateTimeToTrialExpiryDate(pTrialExpiryDate);
            _vwmDashboard.SetTrialInfo(pEmail, pTrialEnabled, dateString, pTrialDaysRemaining, pShowPurchaseLink);
        }

        public void SetShowUnimportedVaults(bool pValue)
        {
            _vwmDashboard.ShowUnimportedVaults = pValue;
        }

        public void SetWorkspacesInitialized(bool pInitialized)
        {
            _vwmDashboard.WorkspacesInitialized = pInitialized;
        }

        #endregion

        #region Helper Members

        /// <summary>
        /// Formats the timestamp with the current Windows user's short date-and-time pattern, then
        /// inserts it into the localized Dashboard_txbLastUpdatedOn format string.
        /// </summary>
        private static string DateTimeToLastUpdatedOnString(DateTime pLastUpdateDStamp)
        {
            //Put the short date format in the setting from the system
            string shortDateFormat = DateTimeFormatter.GetShortDateTimeFormatFromCurrentWindowsUser();

            //Append the last updated with the local update date
            return string.Format(LocalizedStrings.Dashboard_txbLastUpdatedOn, pLastUpdateDStamp.ToString(shortDateFormat));
        }

        /// <summary>
        /// Uses the date-only short pattern, so trial expiry dates show no time of day.
        /// </summary>
        private static string DateTimeToTrialExpiryDate(DateTime pTrialExpiryDate)
        {
            string shortDateFormat = DateTimeFormatter.GetShortDateFormatFromCurrentWindowsUser();
            return pTrialExpiryDate.ToString(shortDateFormat);
        }

        #endregion

        #region BaseWindow

        /// <summary>
        /// Animates content-driven resizing. It runs only while SizeToContent is not Manual, which
        /// is never the case while an animation it started is running, and only after Loaded. A
        /// dimension animates when its rounded previous and new values differ: 400.4 to 400.6
        /// rounds to 400 and 401 and animates, while 400.2 to 400.4 does not. Height is skipped
        /// while Width equals MaxWidth, and width is skipped while Height equals MaxHeight.
        /// </summary>
        private void BaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (SizeToContent != SizeToContent.Manual)
            {
                if ((_aniHeight == null) && (_boolAnimationAllowed))
                {
                    if ((Math.Round(e.PreviousSize.Height) != Math.Round(e.NewSize.Height)) && (Width != MaxWidth))
                    {
                        // IsAnimating stays true until whichever animation finishes last clears
                        // it.
                        _vwmDashboard.IsAnimating = true;
                        _aniHeight = new DoubleAnimation
                        {
                            To = e.NewSize.Height
                        };
                        _aniHeight.Completed += new EventHandler(objAnimationHeight_Completed);
                        _aniHeight.From = e.PreviousSize.Height;
                        _aniHeight.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                        // Switching to Manual lets the animation control the dimension instead of
                        // content sizing. It also makes SizeChanged events raised during the
                        // animation return early.
                        SizeToContent = SizeToContent.Manual;
                        BeginAnimation(Window.HeightProperty, _aniHeight);
                    }
                }
                if ((_aniWidth == null) && (_boolAnimationAllowed))
                {
                    if ((Math.Round(e.PreviousSize.Width) != Math.Round(e.NewSize.Width)) && (Height != MaxHeight))
                    {
                        // When height and width change in the same event, both animations start
                        // here and run side by side, each with its own completion handler.
                        _vwmDashboard.IsAnimating = true;
                        _aniWidth = new DoubleAnimation
                        {
                            To = e.NewSize.Width
                        };
                        _aniWidth.Completed += new EventHandler(objAnimationWidth_Completed);
                        _aniWidth.From = e.PreviousSize.Width;
                        _aniWidth.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                        SizeToContent = SizeToContent.Manual;
                        BeginAnimation(Window.WidthProperty, _aniWidth);
                    }
                }
            }
        }

        /// <summary>
        /// If the height animation is still running when width finishes, content sizing is restored
        /// for width only. If width finishes last, both dimensions return to content sizing and
        /// IsAnimating is cleared. The handler is detached and the field set to null, so the next
        /// size change can start a new width animation.
        /// </summary>
        void objAnimationWidth_Completed(object sender, EventArgs e)
        {
            _aniWidth.Completed -= new EventHandler(objAnimationWidth_Completed);

            if (_aniHeight != null)
            {
                SizeToContent = SizeToContent.Width;
            }
            else
            {
                SizeToContent = SizeToContent.WidthAndHeight;
                _vwmDashboard.IsAnimating = false;
            }

            _aniWidth = null;
        }

        /// <summary>
        /// Mirror of objAnimationWidth_Completed for height. For example, if height finishes first
        /// while width is still running, SizeToContent becomes Height; when width finishes
        /// afterwards, it becomes WidthAndHeight.
        /// </summary>
        void objAnimationHeight_Completed(object sender, EventArgs e)
        {
            _aniHeight.Completed -= new EventHandler(objAnimationHeight_Completed);

            if (_aniWidth != null)
            {
                SizeToContent = SizeToContent.Height;
            }
            else
            {
                SizeToContent = SizeToContent.WidthAndHeight;
                _vwmDashboard.IsAnimating = false;
            }

            _aniHeight = null;
        }

        #endregion BaseWindow

        /// <summary>
        /// Toggles the flag in the view model first, then raises the new value. For example, false
        /// becomes true and subscribers receive true.
        /// </summary>
        private void showHideUnimportedVaults_Click(object sender, RoutedEventArgs e)
        {
            _vwmDashboard.ShowUnimportedVaults = !_vwmDashboard.ShowUnimportedVaults;
            showHideUnimportedVaultsClicked?.Invoke(_vwmDashboard.ShowUnimportedVaults);
        }

        /// <summary>
        /// Replaces the logged-on email list with the given list as a whole.
        /// </summary>
        public void SetLoggedOnAccounts(List<string> pAccounts)
        {
            _vwmDashboard.LoggedOnEmails = pAccounts;
        }

        /// <summary>
        /// Exposes the window itself as the IForm.
        /// </summary>
        public IForm WrappedInterface => this;

        public void SetHasAccounts(bool pHasAccounts)
        {
            
        }

        public void SetExitOnly(bool pValue)
        {
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the row's hover flag on its view model, reading the sender as a Grid bound to a
        /// DashboardWorkspaceViewModel.
        /// </summary>
        private void grdWorkspace_MouseEnter(object sender, MouseEventArgs e)
        {
            DashboardWorkspaceViewModel vwmWorkspace = ((sender as Grid).DataContext as DashboardWorkspaceViewModel);
            vwmWorkspace.IsMouseOver = true;
        }

        /// <summary>
        /// Clears the hover flag only when the sender and its DataContext have the expected types.
        /// Any exception raised here is swallowed.
        /// </summary>
        private void grdWorkspace_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is Grid m_grdSender && m_grdSender.DataContext is DashboardWorkspaceViewModel vwmWorkspace)
                {
                    vwmWorkspace.IsMouseOver = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mouse-up on the show/hide control toggles and raises the event exactly like
        /// showHideUnimportedVaults_Click.
        /// </summary>
        private void Control_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _vwmDashboard.ShowUnimportedVaults = !_vwmDashboard.ShowUnimportedVaults;
            showHideUnimportedVaultsClicked?.Invoke(_vwmDashboard.ShowUnimportedVaults);
        }

        /// <summary>
        /// Hover over the show/hide unimported vaults control is kept in the view model, where
        /// bindings can read it.
        /// </summary>
        private void Control_MouseEnter(object sender, MouseEventArgs e)
        {
            _vwmDashboard.IsMouseOverShowHideUnimportedVaults = true;
        }

        private void Control_MouseLeave(object sender, MouseEventArgs e)
        {
            _vwmDashboard.IsMouseOverShowHideUnimportedVaults = false;
        }

        #region IDashboard Members
        public void SetImportRowVisable(bool pVisable)
        {

        }
        
        public void SetAllowSpinnerAnimation(bool allowAnimation)
        {

        }

        /// <summary>
        /// Passes the description text to the view model as MainImportDescription.
        /// </summary>
        public void SetMainImportDescription(string description)
        {
            _vwmDashboard.MainImportDescription = description;
        }
        #endregion
    }
}
