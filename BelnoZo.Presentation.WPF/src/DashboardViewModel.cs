/*
 * Keeps the dashboard's account and workspace state for WPF binding. Callers push changes through
 * the Add, Remove and Set methods, which find entries by email or vault name and do nothing when
 * no entry matches. Every account sits in a master list and in either the logged-on or the
 * logged-off list, and may also sit in a trial list that handlers keep current from each account's
 * own change events. All accounts share one workspace collection. Changes to the logged-on and
 * workspace lists re-raise the aggregate properties computed from them, and import and removal
 * settings set here flow down to the workspaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using DaldeNor;
using System.Windows.Media.Imaging;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Screen model for the dashboard, keeping accounts split into logged-on, logged-off and trial
    /// lists and holding the workspace list shared with every account.
    /// </summary>
    public class DashboardViewModel : ViewModel
    {
        /// <summary>
        /// Every list starts empty and the three handlers are attached before any account or
        /// workspace exists, so the first AddAccount or AddWorkspace already runs them. Fields not
        /// set here, such as the creation and syncable flags and the logged-on email list, keep
        /// their defaults of false or null.
        /// </summary>
        public DashboardViewModel()
        {
            // TheftGuardId and ComputerDescription read as empty, not null, until a setter changes
            // them, so setting either to an empty string first raises no change event.
            _strTheftGuardId = string.Empty;
            _strVersion = string.Empty;

            _strComputerDescription = string.Empty;

            // Logged-on and logged-off lists are kept disjoint by AddAccount, RemoveAccount and
            // SetAccountLogonStatus; every account sits in exactly one of them.
            _arrLoggedOnAccounts = new ObservableCollection<DashboardAccountViewModel>();
            // Membership changes here alter the aggregate trial and purchase properties, so they
            // are re-raised from the handler.
            _arrLoggedOnAccounts.CollectionChanged += _arrLoggedOnAccounts_CollectionChanged;

            // Neither of these two lists has a handler. The trial list is filled only by the
            // account handlers in the TrialHeader region, and nothing outside them should add to
            // it.
            _arrLoggedOffAccounts = new ObservableCollection<DashboardAccountViewModel>();
            _arrTrialAccounts = new ObservableCollection<DashboardAccountViewModel>();

            // The logged-on, logged-off and trial lists hold the same instances as this master
            // list. A status or trial change on one account object therefore shows in every list
            // that holds it.
            _arrDashboardAccountVMs = new ObservableCollection<DashboardAccountViewModel>();
            // This handler subscribes to each added account's PropertyChanged to keep the trial
            // list current, and unsubscribes on removal.
            _arrDashboardAccountVMs.CollectionChanged += _arrDashboardAccountVMs_CollectionChanged;

            // The same instance is exposed as Fileservers and passed into every account, so it is
            // readonly and must never be swapped for a new collection.
            _arrDashboardWorkspaceVMs = new ObservableCollection<DashboardWorkspaceViewModel>();
            // Only HasNonDirectServerLinkWorkspaces is re-raised on membership changes.
            // QuotaExceeded reads this same list but gets no notification from this subscription.
            _arrDashboardWorkspaceVMs.CollectionChanged += _arrDashboardWorkspaceVMs_CollectionChanged;

            // Accounts in the menu start visible, while the add-account and logon/logoff flags
            // keep their default of false, so those two menu items stay hidden until their setters
            // turn them on.
            _bMainMenuIsVisible = false;
            _bAccountsInMenuVisible = true;
            _bActivationEnabled = false;
            _bWorkspacesDisconnected = false;
            _bWorkspacesConnected = false;
            _bWorkspacesInitialized = false;
            _bShowUnimportedVaults = false;
            _bIsAnimating = false;
        }

        /// <summary>
        /// These three properties are computed from the logged-on list, so bindings must be told
        /// whenever it changes.
        /// </summary>
        private void _arrLoggedOnAccounts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The handler ignores e.Action, so add, remove, move and reset on the logged-on list
            // all refresh these three bindings alike.
            onPropertyChanged("ShowPurchaseLink");
            onPropertyChanged("TrialEnabled");
            onPropertyChanged("TrialExpiryDateText");
        }

        /// <summary>
        /// HasNonDirectServerLinkWorkspaces is computed on each read, so any add or removal must
        /// re-raise it.
        /// </summary>
        private void _arrDashboardWorkspaceVMs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This handler fires for any action, and the getter then rescans the whole list, so
            // each change costs one pass over all workspaces.
            onPropertyChanged("HasNonDirectServerLinkWorkspaces");
        }

        //.....................................................................
        public void AddAccount(string pEmail, GUILogonState pLogonStatus, bool pTrialEnabled, string pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            // The account receives the shared workspace collection itself, so it sees later
            // workspace additions and removals.
            var vwmAccount = new DashboardAccountViewModel(pEmail, _arrDashboardWorkspaceVMs, pLogonStatus, pTrialEnabled, pTrialExpiryDate, pTrialDaysRemaining, pShowPurchaseLink);
            // Adding here first runs the collection handler, which subscribes to the account and
            // may place it in the trial list.
            _arrDashboardAccountVMs.Add(vwmAccount);
            // MainOffline is treated as the logged-on state; every other status, not only
            // LoggedOff, goes to the logged-off list.
            if (vwmAccount.LogonStatus == GUILogonState.MainOffline)
            {
                // Worked case: AddAccount for a MainOffline account with a trial and the purchase
                // flag puts it in the trial list through the master-list handler, then here in the
                // logged-on list. The logged-on handler raises the three aggregates, so
                // ShowPurchaseLink now reads true.
                _arrLoggedOnAccounts.Add(vwmAccount);
            }
            else
            {
                // Going into the logged-off list raises nothing from this model, because that list
                // has no handler. The account still counts in Accounts but in none of the trial
                // aggregates.
                _arrLoggedOffAccounts.Add(vwmAccount);
            }

            // Raised again because a logged-off account does not change the logged-on list, yet
            // bindings are refreshed either way.
            onPropertyChanged("ShowPurchaseLink");
            onPropertyChanged("TrialEnabled");
            onPropertyChanged("TrialExpiryDateText");
        }
        //.....................................................................
        public void RemoveAccount(string pEmail)
        {
            // Email matching ignores case; only the last matching entry is removed because the
            // loop returns on the first hit from the end.
            for (int lngIndex = _arrDashboardAccountVMs.Count - 1; lngIndex >= 0; lngIndex--)
            {
                if (_arrDashboardAccountVMs[lngIndex].Email.ToLower().Equals(pEmail.ToLower()))
                {
                    DashboardAccountViewModel vwmAccount = _arrDashboardAccountVMs[lngIndex];
                    // Cleanup runs before the account leaves the lists, while it is still
                    // reachable through them.
                    vwmAccount.CleanUp();

                    // The list is chosen by the account's current status, which is where
                    // AddAccount and SetAccountLogonStatus placed it, so the account leaves the
                    // list it is really in.
                    if (vwmAccount.LogonStatus == GUILogonState.MainOffline)
                    {
                        _arrLoggedOnAccounts.Remove(vwmAccount);
                    }

                    else
                    {
                        _arrLoggedOffAccounts.Remove(vwmAccount);
                    }

                    // Removing from the master list last fires the handler that unsubscribes and
                    // drops the account from the trial list.
                    _arrDashboardAccountVMs.RemoveAt(lngIndex);

                    // The method stops after one removal, so an email added twice needs two calls
                    // before no entry is left.
                    return;
                }

            }
        }
        //.....................................................................
        public void AddWorkspace(string pEmail, string pLabel, string vaultName, string pDriveLetter, GUIImportType pImportType, GUISyncState pSyncState, string pUpdateDStamp, byte pProgress, TimeSpan pTimeLeft,
                                 GUIWorkspaceInitializeState pInitializeState, bool pInvitesAllowed, bool pEnableManageExternalClientAccess, 
                                 bool pRenameAllowed, bool pAllowSuspend, bool pHasSyncProblems)
        {
            // Removal and import settings come from this model's current fields, so a workspace
            // added later inherits them; AllowImportAsSynchronizedFolder is not passed.
            var vwmWorkspace = new DashboardWorkspaceViewModel(pEmail, pLabel, vaultName, pDriveLetter, pImportType, pSyncState, pUpdateDStamp, pProgress, pTimeLeft, 
                                                               pInitializeState, pInvitesAllowed, pEnableManageExternalClientAccess , pRenameAllowed, _blnFileserverRemovalEnabled, 
                                                               pAllowSuspend, pHasSyncProblems, _blnAllowImporting, _blnAllowImportAsWebDrive);
            // Adding fires the workspace handler, so HasNonDirectServerLinkWorkspaces is re-raised
            // before the sync-state check below.
            _arrDashboardWorkspaceVMs.Add(vwmWorkspace);

            //.................................................................
            if (pSyncState == GUISyncState.EstablishingConnection)
            {
                // The owner is looked up by exact, case-sensitive email, and only among logged-on
                // accounts, unlike the case-insensitive GetAccount. The owner must be logged on
                // and listed once when the workspace arrives in this state.
                _arrLoggedOnAccounts.Single(s => s.Email == vwmWorkspace.OwnerEmail).ShowPurchaseLink = true;
                // The dashboard's ShowPurchaseLink also needs that account's TrialEnabled, so an
                // owner without a trial leaves the link hidden even after this flag is set.
                onPropertyChanged("ShowPurchaseLink");
            }
        }
        //.....................................................................
        public void RemoveWorkspace(string pVaultName)
        {
            // Names are compared with case; only the last workspace with this name is removed.
            for (int lngIndex = _arrDashboardWorkspaceVMs.Count - 1; lngIndex >= 0; lngIndex--)
            {
                // Only the shared list changes here. An owner's ShowPurchaseLink, set while the
                // workspace was establishing its connection, keeps its value after the workspace
                // is gone.
                if (_arrDashboardWorkspaceVMs[lngIndex].Name == pVaultName)
                {
                    _arrDashboardWorkspaceVMs.RemoveAt(lngIndex);

                    // An unknown name falls through the loop, and the call changes nothing and
                    // raises nothing.
                    return;
                }
            }
        }
        //.....................................................................
        public void SetWorkspaceAccount(string pVaultName, string pEmail)
        {
            // GetWorkspace returns the first workspace with the name, while RemoveWorkspace
            // removes the last one, so with duplicate names these two methods act on different
            // entries.
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The new owner decides which logged-on account the EstablishingConnection rule in
                // SetWorkspaceSyncStatus looks up next time.
                vwmWorkspace.OwnerEmail = pEmail;
            }
        }
        //.....................................................................
        public void SetWorkspaceSyncProgress(string pVaultName, byte pProgress)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // Progress is a byte, so only values 0 to 255 can arrive, and they are stored with
                // no further range check.
                vwmWorkspace.SyncProgress = pProgress;
            }
        }
        //.....................................................................
        public void SetWorkspaceImportType(string pVaultName, GUIImportType pType)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // Only this workspace changes. The dashboard's stored import settings, which new
                // workspaces receive, stay as they were.
                vwmWorkspace.ImportType = pType;
            }
        }
        //.....................................................................
        public void SetWorkspaceDriveLetter(string pVaultName, string pDriveLetter)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                vwmWorkspace.DriveLetter = pDriveLetter;
            }
        }
        //.....................................................................
        public void SetWorkspaceLabel(string pVaultName, string pNewLabel)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The lookup stays keyed on the vault name passed in, not on the label being set.
                vwmWorkspace.Label = pNewLabel;
            }
        }
        //.....................................................................
        public void SetWorkspaceSyncStatus(string pVaultName, GUISyncState pSyncState)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The status is stored before the owner is touched, so the workspace already
                // reports the new state when the owner's purchase flag changes below.
                vwmWorkspace.SyncStatus = pSyncState;

                // Same rule as in AddWorkspace: the owner must be exactly one logged-on account,
                // or Single throws.
                if (pSyncState == GUISyncState.EstablishingConnection)
                {
                    // This path only ever sets the flag to true, and each repeat of
                    // EstablishingConnection sets it again. Setting it back to false comes only
                    // through SetTrialInfo.
                    _arrLoggedOnAccounts.Single(s => s.Email == vwmWorkspace.OwnerEmail).ShowPurchaseLink = true;
                    onPropertyChanged("ShowPurchaseLink");
                }
            }
        }
        //.....................................................................
        public void SetWorkspaceHasSyncProblems(string pVaultName, bool pHasSyncProblems)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                vwmWorkspace.HasSyncProblems = pHasSyncProblems;
            }
        }
        //.....................................................................
        public void SetWorkspaceLastUpdateDStamp(string pVaultName, string pLastUpdateDStamp)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The stamp stays as text, and this level does no parsing or format check.
                vwmWorkspace.LastUpdateDStamp = pLastUpdateDStamp;
            }
        }
        //.....................................................................
        public void SetWorkspaceInitializeStatus(string pVaultName, GUIWorkspaceInitializeState pInitializeState)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                vwmWorkspace.InitializeStatus = pInitializeState;
            }
        }
        //.....................................................................
        public void SetWorkspaceTimeLeft(string pVaultName, TimeSpan pTimeLeft)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The TimeSpan goes into the workspace's ETA property as it is given.
                vwmWorkspace.ETA = pTimeLeft;
            }
        }
        //.....................................................................
        public void SetAccountLogonStatus(string pEmail, GUILogonState pLogonStatus)
        {
            // The lookup is case-insensitive, and an unknown email leaves every list and every
            // account unchanged.
            var vwmAccount = GetAccount(pEmail);

            if (vwmAccount != null)
            {
                // List moves happen before the status is stored, because the checks compare
                // against the old status.
                if ((pLogonStatus == GUILogonState.MainOffline) && (vwmAccount.LogonStatus != GUILogonState.MainOffline))
                {
                    // Worked case: a logged-off account set to MainOffline leaves the logged-off
                    // list and joins the logged-on list, whose handler raises the trial
                    // aggregates. A change between two statuses other than MainOffline moves
                    // nothing and only updates the stored status.
                    _arrLoggedOffAccounts.Remove(vwmAccount);
                    _arrLoggedOnAccounts.Add(vwmAccount);
                }
                else if ((pLogonStatus != GUILogonState.MainOffline) && (vwmAccount.LogonStatus == GUILogonState.MainOffline))
                {
                    // Leaving the logged-on list raises ShowPurchaseLink, TrialEnabled and
                    // TrialExpiryDateText, so that account's trial countdown drops out of the
                    // header.
                    _arrLoggedOnAccounts.Remove(vwmAccount);
                    _arrLoggedOffAccounts.Add(vwmAccount);
                }

                // Setting the status last lets the account's own change event reach
                // vwmAccount_PropertyChanged, which updates the trial list.
                vwmAccount.LogonStatus = pLogonStatus;
            }
        }
        //.....................................................................
        public void SetWorkspaceAccess(string pVaultName, bool pInvitesAllowed, bool pRenameAllowed)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // Both flags are written even when their values are unchanged, and any change
                // event is left to the workspace.
                vwmWorkspace.InvitesAllowed = pInvitesAllowed;
                vwmWorkspace.RenameAllowed = pRenameAllowed;
            }
        }
        //.....................................................................
        //adds ignore file item to list of ignores for specified workspace
        public void AddIgnoreFile(string pIgnore, bool pActive, string pVaultName)
        {
            DashboardWorkspaceViewModel vwmWorkspace = GetWorkspace(pVaultName);
            if (vwmWorkspace != null)
            {
                // Only the vault name selects the workspace, and the pattern text and active flag
                // are handed on as given.
                vwmWorkspace.AddIgnoreFile(pIgnore, pActive);
            }
        }
        //.....................................................................
        public void RemoveIgnoreFile(string pIgnore, string pVaultName)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // An unknown vault name drops the request without effect, the same as in the other
                // workspace setters.
                vwmWorkspace.RemoveIgnoreFile(pIgnore);
            }
        }
        //.....................................................................
        public void SetIgnoreActiveStatus(string pIgnore, bool pActive, string pVaultName)
        {
            var vwmWorkspace = GetWorkspace(pVaultName);

            if (vwmWorkspace != null)
            {
                // The ignore entry itself is found inside the workspace. This method only chooses
                // which workspace is asked.
                vwmWorkspace.SetIgnoreActiveStatus(pIgnore, pActive);
            }
        }
        //......................................................................
        public void SetTrialInfo(string pEmail, bool pTrialEnabled, string pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            // The lookup is case-insensitive, the same as in SetAccountLogonStatus.
            var vwmAccount = GetAccount(pEmail);

            if (vwmAccount != null)
            {              
                // Trial and status changes update the trial list through the account's events; the
                // dashboard aggregates are not re-raised here.
                vwmAccount.TrialEnabled = pTrialEnabled;
                // Of these three values, only TrialEnabled can move the account in or out of the
                // trial list. The days and the purchase flag feed only the dashboard getters.
                vwmAccount.TrialDaysRemaining = pTrialDaysRemaining;
                vwmAccount.ShowPurchaseLink = pShowPurchaseLink;
            }
        }
        //.............................................................................
        private DashboardWorkspaceViewModel GetWorkspace(string pVaultName)
        {
            // Returns the first workspace with this name, compared with case, or null when none
            // matches.
            foreach (DashboardWorkspaceViewModel vwmWorkspace in _arrDashboardWorkspaceVMs)
            {
                // String == compares ordinally, so "Docs" and "docs" are different vaults.
                if (vwmWorkspace.Name == pVaultName)
                {
                    return vwmWorkspace;
                }
            }

            return null;
        }
        //.............................................................................
        private DashboardAccountViewModel GetAccount(string pEmail)
        {
            // Case-insensitive email match; returns the first hit or null. A null email throws on
            // ToLower.
            foreach (DashboardAccountViewModel vwmAccount in _arrDashboardAccountVMs)
            {
                // ToLower uses the current culture, so whether two emails match follows that
                // culture's casing rules.
                if (vwmAccount.Email.ToLower().Equals(pEmail.ToLower()))
                {
                    return vwmAccount;
                }
            }

            return null;
        }
        #region TrialHeader
        //.......................................................
        private void _arrDashboardAccountVMs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset and Replace are not handled, so clearing the list would leave subscriptions
            // and trial entries behind.
            switch (e.Action)
            {
                // NewItems holds the added accounts, and the loop handles a batch even though a
                // single Add reports one item.
                case NotifyCollectionChangedAction.Add:
                    var newAccounts = e.NewItems;
                    var newCount = newAccounts.Count;

                    for (var index = 0; index < newCount; index += 1)
                    {
                        // An item that is not a DashboardAccountViewModel fails the as cast and is
                        // skipped.
                        var newAccount = newAccounts[index] as DashboardAccountViewModel;

                        if (newAccount != null)
                        {
                            // This subscription is the only path from an account's own changes
                            // back to this model. The trial updates after SetTrialInfo and
                            // SetAccountLogonStatus depend on it.
                            newAccount.PropertyChanged += vwmAccount_PropertyChanged;

                            // Only a logged-on account with an enabled trial belongs to the trial
                            // list.
                            if ((newAccount.LogonStatus == GUILogonState.MainOffline) && newAccount.TrialEnabled)
                            {
                                // Worked case: an account added as MainOffline with TrialEnabled
                                // true enters the trial list here, before AddAccount places it in
                                // the logged-on list.
                                _arrTrialAccounts.Add(newAccount);
                            }
                            else
                            {
                                // Remove on an item that is not in the list just returns false, so
                                // for a new account this branch leaves the trial list as it was.
                                _arrTrialAccounts.Remove(newAccount);
                            }
                        }
                    }

                    
                    
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // OldItems holds the removed accounts. RemoveAt in RemoveAccount reports
                    // exactly the account it took out.
                    var oldAccounts = e.OldItems;
                    var oldCount = oldAccounts.Count;

                    for (var index = 0; index < oldCount; index += 1)
                    {
                        var oldAccount = oldAccounts[index] as DashboardAccountViewModel;

                        if (oldAccount != null)
                        {
                            // Unsubscribing stops a removed account from editing the trial list
                            // through any later events of its own.
                            oldAccount.PropertyChanged -= vwmAccount_PropertyChanged;
                            // Collection.Remove takes out the first occurrence only, so an account
                            // entered twice keeps one remaining entry.
                            _arrTrialAccounts.Remove(oldAccount);
                        }
                    }
                    
                    break;
            }
        }
         //.............................................................         
        private void vwmAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name is ignored, because only these two decide whether an account
            // belongs in the trial list.
            switch (e.PropertyName)
            {
                case "TrialEnabled":
                case "LogonStatus":
                    var changedAccount = sender as DashboardAccountViewModel;

                    if (changedAccount != null)
                    {
                        // Add does not check for membership, so repeated events can put the same
                        // account in the trial list more than once.
                        if ((changedAccount.LogonStatus == GUILogonState.MainOffline) && changedAccount.TrialEnabled)
                        {
                            _arrTrialAccounts.Add(changedAccount);
                        }
                        else
                        {
                            // Worked case: logging a trial account off sets a status other than
                            // MainOffline, the LogonStatus event arrives, and the account is taken
                            // out here.
                            _arrTrialAccounts.Remove(changedAccount);
                        }
                    }
                  
                    break;
            }
        }
        #endregion
        //.............................................................................
        #region property if owneri
        //.............................................................................
        public ObservableCollection<DashboardAccountViewModel> Accounts => _arrDashboardAccountVMs;

        /// <summary>
        /// These properties return the live lists, not snapshots, so bound views see every later
        /// add, move and removal.
        /// </summary>
        public ObservableCollection<DashboardAccountViewModel> LoggedOnAccounts => _arrLoggedOnAccounts;

        public ObservableCollection<DashboardAccountViewModel> LoggedOffAccounts => _arrLoggedOffAccounts;

        /// <summary>
        /// Entries appear in the order the events happened, not in the order of the master list.
        /// </summary>
        public ObservableCollection<DashboardAccountViewModel> TrialAccounts => _arrTrialAccounts;

        public ObservableCollection<DashboardWorkspaceViewModel> Fileservers => _arrDashboardWorkspaceVMs;

        /// <summary>
        /// True only when some logged-on account has both an active trial and the purchase flag.
        /// </summary>
        public bool ShowPurchaseLink => _arrLoggedOnAccounts.Any(accountVM => accountVM.TrialEnabled && accountVM.ShowPurchaseLink);


        /// <summary>
        /// Worked case: logged-on trials with 3 and 0 days give 0 and the expires-today text, a
        /// lone trial at 1 day gives the one-day format, and a lone trial at -2 gives the expired
        /// text.
        /// </summary>
        public string TrialExpiryDateText
        {
            get
            {
                // With no logged-on account or no trial, the purchase link text is shown instead
                // of a countdown.
                if (_arrLoggedOnAccounts.Count == 0 || !TrialEnabled)
                {
                    return LocalizedStrings.Dashboard_lnkTrialPurchase;
                }
                else
                {
                    
                    // The soonest-expiring trial wins; Min is safe because TrialEnabled guarantees
                    // at least one match. Days 3 and 1 give 1.
                    var daysRemaining = _arrLoggedOnAccounts.Where(acc => acc.TrialEnabled).Min(acc => acc.TrialDaysRemaining);

                    if (daysRemaining == 0)
                    {
                        return LocalizedStrings.Dashboard_txbTrialExpiresTodayText;
                    }

                    // One day uses the singular text, above one the plural, and below zero the
                    // expired text.
                    return daysRemaining == 1 ? string.Format(LocalizedStrings.Dashboard_txbTrialText_Oneday, daysRemaining) : (daysRemaining > 0 ? string.Format(LocalizedStrings.Dashboard_txbTrialText, daysRemaining) : LocalizedStrings.Dashboard_txbTrialExpired);
                }
            }

        }

        /// <summary>
        /// This is true when any single workspace reports an exceeded quota. SetQuotaExceeded
        /// updates the workspace without raising this property from here.
        /// </summary>
        public bool QuotaExceeded => _arrDashboardWorkspaceVMs.Any(w => w.QuotaExceeded);

        public List<string> LoggedOnEmails
        {
            get => _loggedOnEmails;
            set
            {
                // The list reference is stored as given, so later edits to that list's contents
                // raise no event.
                _loggedOnEmails = value;
                onPropertyChanged("LoggedOnEmails");
            }
        }

        /// <summary>
        /// Only logged-on accounts count, so a trial held by a logged-off account alone leaves this
        /// false.
        /// </summary>
        public bool TrialEnabled => _arrLoggedOnAccounts.Any(acc => acc.TrialEnabled);

        public string TheftGuardId
        {
            get => _strTheftGuardId;

            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value and raises the event.
                if (value != _strTheftGuardId)
                {
                    _strTheftGuardId = value;
                    onPropertyChanged("TheftGuardId");
                }
            }
        }

        /// <summary>
        /// Write-only; pushes the new value to every current workspace, and AddWorkspace passes it
        /// to later ones.
        /// </summary>
        public bool FileserverRemovalEnabled
        {
            set
            {
                // An unchanged value returns early, so the loop runs only on a real change, and no
                // dashboard change event is raised either way.
                if (_blnFileserverRemovalEnabled != value)
                {
                    _blnFileserverRemovalEnabled = value;

                    foreach (DashboardWorkspaceViewModel vwmFileserver in _arrDashboardWorkspaceVMs)
                    {
                        vwmFileserver.RemoveEnabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike most setters in this class, this one raises its event on every assignment, even
        /// when the value is the same.
        /// </summary>
        public bool FixedHideMainMenuSetting
        {
            get { return _blnFixedHideMainMenuSetting; }
            set
            {
                _blnFixedHideMainMenuSetting = value;
                onPropertyChanged("FixedHideMainMenuSetting");
            }
        }

        public bool HasNonDirectServerLinkWorkspaces
        {
            get
            {
                // True as soon as any workspace lacks a direct server link; an empty list gives
                // false.
                for (int lngIndex = _arrDashboardWorkspaceVMs.Count - 1; lngIndex >= 0; lngIndex--)
                {
                    // The scan direction does not change the answer. It only decides which
                    // workspace ends the loop early.
                    if (!_arrDashboardWorkspaceVMs[lngIndex].DirectServerLink)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool AddAccountVisible
        {
            get
            {
                // Turning off accounts in the menu hides this item whatever its own flag says; no
                // change event is raised for it then.
                if (!AccountsInMenuVisible)
                {
                    return false;
                }
                else
                {
                    return _blnAddAccountVisible;
                }
            }
            set
            {
                // The comparison uses the stored flag, not the gated getter, so setting true while
                // accounts are hidden still stores the value and raises the event.
                if (value != _blnAddAccountVisible)
                {
                    _blnAddAccountVisible = value;
                    onPropertyChanged("AddAccountVisible");
                }
            }
        }

        public bool LogonLogOffAccountVisible
        {
            get
            {
                if (!AccountsInMenuVisible)
                {
                    return false;
                }
                else
                {
                    // This follows the same gating as AddAccountVisible: the stored flag shows
                    // only while AccountsInMenuVisible is true.
                    return _blnLogonLogOffAccountVisible;
                }
            }
            set
            {
                if (value != _blnLogonLogOffAccountVisible)
                {
                    _blnLogonLogOffAccountVisible = value;
                    onPropertyChanged("LogonLogOffAccountVisible");
                }
            }
        }

        public bool AccountsInMenuVisible
        {
            get
            {
                return _bAccountsInMenuVisible;
            }
            set
            {
                if (value != _bAccountsInMenuVisible)
                {
                    _bAccountsInMenuVisible = value;
                    // Only AccountsInMenuVisible is raised here. AddAccountVisible and
                    // LogonLogOffAccountVisible return their new gated values on their next read.
                    onPropertyChanged("AccountsInMenuVisible");
                }
            }
        }


        public bool ReferralEnabled
        {
            get { return _blnReferralEnabled; }
            set
            {
                if (value != _blnReferralEnabled)
                {
                    _blnReferralEnabled = value;
                    onPropertyChanged("ReferralEnabled");
                }
            }
        }

        public string ComputerDescription
        {
            get
            {
                return _strComputerDescription;
            }
            set
            {
                if (value != _strComputerDescription)
                {
                    _strComputerDescription = value;
                    onPropertyChanged("ComputerDescription");
                }
            }
        }

        public bool ShowUnimportedVaults
        {
            get { return _bShowUnimportedVaults; }
            set
            {
                if (value != _bShowUnimportedVaults)
                {
                    _bShowUnimportedVaults = value;
                    onPropertyChanged("ShowUnimportedVaults");
                }
            }
        }

        /// <summary>
        /// Activation starts false in the constructor, while creation relies on the field default,
        /// which is also false.
        /// </summary>
        public bool WorkspaceActivationEnabled
        {
            get
            {
                return _bActivationEnabled;
            }
            set
            {
                if (value != _bActivationEnabled)
                {
                    _bActivationEnabled = value;
                    onPropertyChanged("WorkspaceActivationEnabled");
                }
            }
        }

        public bool WorkspaceCreationEnabled
        {
            get
            {
                return _bCreationEnabled;
            }
            set
            {
                if (value != _bCreationEnabled)
                {
                    _bCreationEnabled = value;
                    onPropertyChanged("WorkspaceCreationEnabled");
                }
            }
        }

        /// <summary>
        /// WorkspacesConnected and WorkspacesDisconnected are stored separately, and nothing here
        /// keeps them opposite, so both can be true or both false at once.
        /// </summary>
        public bool WorkspacesDisconnected
        {
            get
            {
                return _bWorkspacesDisconnected;
            }
            set
            {
                if (value != _bWorkspacesDisconnected)
                {
                    _bWorkspacesDisconnected = value;
                    onPropertyChanged("WorkspacesDisconnected");
                }
            }
        }

        public bool WorkspacesConnected
        {
            get
            {
                return _bWorkspacesConnected;
            }
            set
            {
                if (value != _bWorkspacesConnected)
                {
                    _bWorkspacesConnected = value;
                    onPropertyChanged("WorkspacesConnected");
                }
            }
        }

        public bool WorkspacesSyncable
        {
            get
            {
                return _bWorkspacesSyncable;
            }
            set
            {
                if (value != _bWorkspacesSyncable)
                {
                    _bWorkspacesSyncable = value;
                    onPropertyChanged("WorkspacesSyncable");
                }
            }
        }

        public bool WorkspacesInitialized
        {
            get
            {
                return _bWorkspacesInitialized;
            }
            set
            {
                if (value != _bWorkspacesInitialized)
                {
                    _bWorkspacesInitialized = value;
                    onPropertyChanged("WorkspacesInitialized");
                }
            }
        }

        public bool IsAnimating
        {
            get
            {
                return _bIsAnimating;
            }
            set
            {
                if (value != _bIsAnimating)
                {
                    _bIsAnimating = value;
                    onPropertyChanged("IsAnimating");
                }
            }
        }
       
        public bool IsMouseOverShowHideUnimportedVaults
        {
            get
            {
                return _IsMouseOverShowHideUnimportedVaults;
            }
            set
            {
                if (value != _IsMouseOverShowHideUnimportedVaults)
                {
                    _IsMouseOverShowHideUnimportedVaults = value;
                    onPropertyChanged("IsMouseOverShowHideUnimportedVaults");
                }
            }
        }

        /// <summary>
        /// Write-only; the value is pushed to existing workspaces and passed to ones added later.
        /// </summary>
        public bool AllowImportAsWebDrive
        {
            set
            {
                // AddWorkspace reads the stored value for each new workspace, so existing and
                // later workspaces end up with the same setting whichever comes first.
                if (_blnAllowImportAsWebDrive != value)
                {
                    _blnAllowImportAsWebDrive = value;

                    // propagate import setting changes down to workspaces
                    foreach (DashboardWorkspaceViewModel vwmWorkspace in _arrDashboardWorkspaceVMs)
                    {
                        vwmWorkspace.AllowImportAsWebDrive = value;
                    }
                }
            }
        }

        /// <summary>
        /// Reaches only existing workspaces; AddWorkspace does not pass it, so later ones keep
        /// their own default.
        /// </summary>
        public bool AllowImportAsSynchronizedFolder
        {
            set
            {
                if (_blnAllowImportAsSynchronizedFolder != value)
                {
                    _blnAllowImportAsSynchronizedFolder = value;

                    // propagate import setting changes down to workspaces
                    foreach (DashboardWorkspaceViewModel vwmWorkspace in _arrDashboardWorkspaceVMs)
                    {
                        vwmWorkspace.AllowImportAsSynchronizedFolder = value;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other import settings, this one has a getter, but it raises no change event
        /// of its own.
        /// </summary>
        public bool AllowImporting
        {
            get => _blnAllowImporting;
            set
            {
                if (_blnAllowImporting != value)
                {
                    _blnAllowImporting = value;

                    // propagate import setting changes down to workspaces
                    foreach (DashboardWorkspaceViewModel vwmWorkspace in _arrDashboardWorkspaceVMs)
                    {
                        // AddWorkspace also passes the stored value, so workspaces added after
                        // this call get the same setting.
                        vwmWorkspace.AllowImporting = value;
                    }
                }
            }
        }

        /// <summary>
        /// Reaches only existing workspaces; the constructor call in AddWorkspace does not carry
        /// it.
        /// </summary>
        public string MainImportDescription
        {
            set
            {
                if (_strMainImportDescription != value)
                {
                    _strMainImportDescription = value;

                    // propagate import setting changes down to workspaces
                    foreach (DashboardWorkspaceViewModel vwmWorkspace in _arrDashboardWorkspaceVMs)
                    {
                        // Only the workspaces present at the time of the change receive the new
                        // description.
                        vwmWorkspace.MainImportDescription = value;
                    }
                }
            }
        }

        public BitmapImage HeaderImage
        {
            get => _imgHeaderImage;
            set
            {
                // BitmapImage is compared by reference, so a new instance of the same picture
                // still counts as a change and raises the event.
                if (_imgHeaderImage != value)
                {
                    _imgHeaderImage = value;
                    onPropertyChanged("HeaderImage");
                }
            }
        }

        public string HeaderColor
        {
            get { return _strHeaderColor; }
            set
            {
                // Ordinal string comparison, so only an exactly equal string skips the event.
                if (_strHeaderColor != value)
                {
                    _strHeaderColor = value;
                    onPropertyChanged("HeaderColor");
                }
            }
        }

        public string LinkColor
        {
            get { return _strLinkColor; }
            set
            {
                if (_strLinkColor != value)
                {
                    _strLinkColor = value;
                    onPropertyChanged("LinkColor");
                }
            }
        }
        /// <summary>
        /// The lookup is by vault name, like the other workspace setters. QuotaExceeded on the
        /// dashboard reflects the result on its next read.
        /// </summary>
        public void SetQuotaExceeded(string pName, bool pExceeded)
        {
            var vwmWorkspace = GetWorkspace(pName);

            if (vwmWorkspace != null)
            {
                vwmWorkspace.QuotaExceeded = pExceeded;
            }
        }
        #endregion
        /// <summary>
        /// Protected so derived models can reach the logged-on list; it is the one list whose
        /// changes raise the trial properties.
        /// </summary>
        protected ObservableCollection<DashboardAccountViewModel> _arrLoggedOnAccounts;

        /// <summary>
        /// AddWorkspace reads this for every new workspace, and it is written only through
        /// FileserverRemovalEnabled.
        /// </summary>
        private bool _blnFileserverRemovalEnabled;

        private string _strTheftGuardId;

        private string _strVersion;

        /// <summary>
        /// Readonly keeps each list the same object for the model's whole life, so views bound
        /// through the properties never lose their source.
        /// </summary>
        private readonly ObservableCollection<DashboardAccountViewModel> _arrLoggedOffAccounts;
        private readonly ObservableCollection<DashboardAccountViewModel> _arrTrialAccounts;
        private readonly ObservableCollection<DashboardAccountViewModel> _arrDashboardAccountVMs;
        private readonly ObservableCollection<DashboardWorkspaceViewModel> _arrDashboardWorkspaceVMs;

        private bool _bMainMenuIsVisible;

        private bool _blnFixedHideMainMenuSetting;

        private bool _bAccountsInMenuVisible;

        private bool _blnAddAccountVisible;

        private bool _blnLogonLogOffAccountVisible;

        private bool _bActivationEnabled;

        private bool _bCreationEnabled;

        private bool _bWorkspacesDisconnected;

        private bool _bWorkspacesConnected;

        private bool _bWorkspacesSyncable;

        private bool _bWorkspacesInitialized;

        private bool _bIsAnimating;

        private bool _blnReferralEnabled;

        private string _strComputerDescription;

        private bool _bShowUnimportedVaults;

        private bool _IsMouseOverShowHideUnimportedVaults;

        private bool _blnAllowImportAsSynchronizedFolder;

        private bool _blnAllowImportAsWebDrive;

        private bool _blnAllowImporting;

        private string _strMainImportDescription;

        /// <summary>
        /// The header color starts from the brand setting and the link color from a fixed ARGB
        /// string, and both can be replaced through their setters.
        /// </summary>
        private string _strHeaderColor = BrandSettings.BrandColor;

        /// <summary>
        /// This stays null until LoggedOnEmails is set, and nothing in this class fills it from the
        /// logged-on accounts.
        /// </summary>
        private List<string> _loggedOnEmails;

        private string _strLinkColor = "#FF666666";

        /// <summary>
        /// Each model instance builds its own default header image from a pack URI resource in a
        /// skin assembly. The HeaderImage setter can replace it.
        /// </summary>
        private BitmapImage _imgHeaderImage =
            new BitmapImage(new Uri("pack://application:,,,/BelnoZo.Presentation.WPF.Skin;Component/header.png"));
    }
}
