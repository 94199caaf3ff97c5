/*
 * Drives a macOS dashboard window that lists workspaces in a table, with an optional import row
 * after them, and shows a trial banner for signed-in accounts. Callers push state in through the
 * IDashboard methods. These update the account and workspace view-model lists, then either reload
 * one table row or resize the window and reload everything. The table data-source and delegate
 * methods read the same lists to build one cell per workspace, choosing labels, icons, progress
 * indicators and at most one action link from each view model's state. Clicks on cells, links and
 * the trial button come back through private forwarding methods that raise the public events with
 * the vault name. Full redraws do nothing until AwakeFromNib has run once and set the open flag.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using DaldeNor;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System;
using System.Linq;
using System.Collections.Generic;
using Logging;


namespace BelnoZo.Presentation.macOS
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the nib can create
    /// it and bind to it. The controller is also its own table delegate and data source.
    /// </summary>
    [Register("DashboardController")]
    public class DashboardController : BaseWindowController, IDashboard, IForm, INSTableViewDelegate, INSTableViewDataSource
    {
        /// <summary>
        /// Accounts hold at most one entry per email, since AddAccount skips duplicates. They are
        /// read only by the trial banner logic and the trial button handler.
        /// </summary>
        internal List<AccountViewModel> _accounts = new List<AccountViewModel>();
        /// <summary>
        /// Table rows map to this list by index: row i shows _workspaces[i], and a row equal to its
        /// count is the import row. AddWorkspace keeps names unique, which lets the lookups use
        /// SingleOrDefault.
        /// </summary>
        internal List<WorkspaceViewModel> _workspaces = new List<WorkspaceViewModel>();

        /// <summary>
        /// When true, one extra row follows the workspaces; numberOfRowsInTableView and
        /// RedrawDashboard both count it.
        /// </summary>
        bool _importRowVisible;
        bool _allowAnimation;
        /// <summary>
        /// Set once AwakeFromNib has finished its first run. It guards the one-time setup and keeps
        /// RedrawDashboard from touching the window before the nib is loaded.
        /// </summary>
        bool _isOpen = false;
        /// <summary>
        /// Copied into RenameEnabled of each workspace as AddWorkspace creates it.
        /// </summary>
        bool _blnWorkspaceRenameEnabled;
        /// <summary>
        /// Whether unimported vaults are listed. ShowHideUnimportedVaults flips it locally and
        /// SetShowUnimportedVaults sets it; the import row's button text is chosen from it.
        /// </summary>
        bool _blnShowUnimportedVaults;
        /// <summary>
        /// Default removal flag for workspaces added later; SetFileserverRemovalEnabled also pushes
        /// a new value into every existing workspace.
        /// </summary>
        bool _blnWorkspaceRemovalEnabled;

        /// <summary>
        /// Shared class logger that records failures from theming and from building table cells,
        /// instead of letting them propagate.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardController));

        /// <summary>
        /// Each event is raised by a private forwarder that checks for subscribers first, so
        /// raising with no handler attached does nothing. The string argument is the vault name.
        /// </summary>
        public event genericEventHandler<string> workspaceOpenClicked;
        public event genericEventHandler<string, string> workspaceImportAsSyncedVaultClicked;
        public event genericEventHandler<string, string> workspaceImportAsWebDriveClicked;
        public event genericEventHandler<string> workspaceGetHelpClicked;
        public event genericEventHandler<string> workspaceRetryClicked;
        public event genericEventHandler<string> workspaceOpenWebInterfaceClicked;
        public event genericEventHandler<string> workspaceInviteGuestsClicked;
        public event genericEventHandler<string> workspaceUsersAndPermissionsClicked;
        public event genericEventHandler<string> workspaceRemoveClicked;
        public event genericEventHandler<string> workspaceRenameClicked;
        public event genericEventHandler<string> workspaceSuspendClicked;
        public event genericEventHandler<string, string> workspaceMainImportClicked;
        public event genericEventHandler<string> workspaceManageIgnoresClicked;
        public event genericEventHandler<string> accountPurchaseClicked;
        /// <summary>
        /// Carries the new show/hide value after ShowHideUnimportedVaults has already toggled the
        /// local flag.
        /// </summary>
        public event genericEventHandler<bool> showHideUnimportedVaultsClicked;
        /// <summary>
        /// Arguments arrive as ignore title, new state and vault name, in that order, from the
        /// ToggleIgnore delegate on each workspace.
        /// </summary>
        public event genericEventHandler<string, bool, string> workspaceToggleIgnoreClicked;
        public event genericEventHandler<string> workspaceHandleSyncProblemsClicked;
        public event genericEventHandler<string> workspaceHandleQuotaExceededClicked;
        public event genericEventHandler<string> workspaceSyncNowClicked;
        public event genericEventHandler<string> workspaceConnectClicked;
        public event genericEventHandler<string> workspaceDisconnectClicked;
        public event genericEventHandler<string> workspaceShowActivityLogClicked;
        public event genericEventHandler<string> workspacePropertiesClicked;
        public event genericEventHandler<string> workspaceManageExternalClientAccessClicked;
        public event genericEventHandler<string, string> workspaceImportAsSyncedFolderClicked;

        #region IDashboard

        /// <summary>
        /// Adds an account only when no existing one has the same email. A second call for a known
        /// email changes nothing, not even the trial values; SetTrialInfo updates those.
        /// </summary>
        public void AddAccount(string pEmail, GUILogonState pLogonStatus, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            if (!_accounts.Any(a => a.Email == pEmail))
            {
                var newAcc = new AccountViewModel
                {
                    Email = pEmail,
                    TrialEnabled = pTrialEnabled,
                    ShowPurchaseLink = pShowPurchaseLink,
                    DaysRemaining = pTrialDaysRemaining,
                    LogonStatus = pLogonStatus
                };

                _accounts.Add(newAcc);

                // Recomputes the banner, because the new account may be logged on with a trial or
                // a purchase link.
                UpdateTrial();
            }
        }

        public void RemoveAccount(string pEmail)
        {
            // Removes every entry with this email. An unknown email removes nothing, but the
            // banner is still recomputed.
            _accounts.RemoveAll(p => p.Email == pEmail);

            UpdateTrial();
        }

        /// <summary>
        /// Applies a caller theme. A null or empty header color falls back to the brand color for
        /// both the banner and the trial view, and header image bytes, when given, replace the
        /// logo.
        /// </summary>
        public void SetTheme(string pHeaderColor, string pLinkColor, byte[] pHeaderImageData)
        {
            if (string.IsNullOrEmpty(pHeaderColor))
            {
                pHeaderColor = BrandSettings.BrandColor;
            }

            // A color string the views reject is logged as a warning rather than thrown, so the
            // logo step below still runs.
            try
            {
                BannerView.Color = pHeaderColor;
                TrialView.Color = pHeaderColor;
                BannerView.NeedsDisplay = true;
                TrialView.NeedsDisplay = true;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to set theme with headercolor " + pHeaderColor + ".", ex);
            }

            var image = Icons.Instance.logo;
            // Null image data keeps the logo already shown; AwakeFromNib set the brand logo at the
            // same 210 by 40 size.
            if (pHeaderImageData != null)
            {
                // A failure while building, sizing or assigning the image is logged as a warning
                // and does not reach the caller.
                try
                {

                    image = new NSImage(NSData.FromArray(pHeaderImageData), false);
                    image.Size = new CoreGraphics.CGSize(210f, 40f);
                    Logo.Image = image;
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to set theme with provided headerimage.", ex);
                }
            }
        }

        /// <summary>
        /// Unknown emails are ignored. A known account's new logon state can show or hide the
        /// banner, since only logged-on accounts count there.
        /// </summary>
        public void SetAccountLogonStatus(string pEmail, GUILogonState pLogonStatus)
        {
            AccountViewModel acc = GetAccount(pEmail);
            if (acc != null)
            {
                acc.LogonStatus = pLogonStatus;
                UpdateTrial();
            }
        }

        /// <summary>
        /// Updates the trial fields of an existing account only; unknown emails are ignored. The
        /// banner text is then recomputed from the new day count.
        /// </summary>
        public void SetTrialInfo(string pEmail, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            AccountViewModel acc = GetAccount(pEmail);
            if (acc != null)
            {
                acc.TrialEnabled = pTrialEnabled;
                acc.ShowPurchaseLink = pShowPurchaseLink;
                acc.DaysRemaining = pTrialDaysRemaining;

                UpdateTrial();
            }
        }

        /// <summary>
        /// Creates a view model for a vault name not yet listed and redraws. A name already present
        /// is ignored entirely, so later changes must go through the SetWorkspace methods. Rename,
        /// removal and import permissions are read from controller fields at this moment, so a
        /// workspace added after AllowImporting changes gets the current value.
        /// </summary>
        public void AddWorkspace(string pEmail, string pLabel, string vaultName, string pDriveLetter, GUIImportType pImportType, GUISyncState pSyncState, DateTime pLastUpdateDStamp, byte pProgress, TimeSpan pTimeLeft, GUIWorkspaceInitializeState pInitalizeState, bool pInvitesAllowed, bool pEnableManageExternalClientAccess, bool pRenameAllowed, bool pAllowSuspend, bool pHasSyncProblems)
        {

            // Keeping names unique here is what stops the lookups' SingleOrDefault from throwing
            // on duplicates.
            if (_workspaces.All(ws => ws.Name != vaultName))
            {
                // Every command starts disabled. Each closure captures vaultName and, where it is
                // passed on, the label given here, so a later relabel has to rebuild these
                // commands (see SetWorkspaceLabel).
                var newWorkspaceViewModel = 
                    new WorkspaceViewModel
                {
                    Email = pEmail,
                    Label = pLabel,
                    Name = vaultName,
                    LastUpdated = pLastUpdateDStamp,
                    InitalizeState = pInitalizeState,
                    ImportType = pImportType,
                    SyncState = pSyncState,
                    Progress = pProgress,
                    HasSyncProblems = pHasSyncProblems,
                    RenameEnabled = _blnWorkspaceRenameEnabled,
                    RemovalEnabled = _blnWorkspaceRemovalEnabled,
                    SuspendEnabled = pAllowSuspend,
                    InviteGuestsEnabled = pInvitesAllowed,
                    AllowImporting = _allowImporting,
                    AllowImportAsWebDrive = _allowImportAsWebDrive,
                    AllowImportAsSynchronizedFolder = _allowImportAsSyncedFolder,
                    OpenCommand  = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceOpenClicked(vaultName)
                    },
                    OpenWebInterfaceCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceOpenWebInterfaceClicked(vaultName)
                    },
                    MainImportVaultCommand = new Command()
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceMainImportClicked(vaultName, pLabel)
                    },
                    ImportAsSyncedVaultCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceImportAsSyncedVaultClicked(vaultName, pLabel)
                    },
                    ImportAsSyncedFolderCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceImportAsSyncedFolderClicked(vaultName, pLabel)
                    },
                    ImportAsWebDriveCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceImportAsWebDriveClicked(vaultName, pLabel)
                    },
                    GetHelpCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceGetHelpClicked(vaultName, pLabel)
                    },
                    RetryCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceRetryClicked(vaultName)
                    },
                    SyncNowCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceSyncNowClicked(vaultName)
                    },
                    ConnectCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceConnectClicked(vaultName)
                    },
                    DisconnectCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceDisconnectClicked(vaultName)
                    },
                    InviteGuestsCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceInviteGuestsClicked(vaultName)
                    },
                    UsersAndPermissionsCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceUsersAndPermissionsClicked(vaultName)
                    },
                    HandleSyncProblemsCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceHandleSyncProblemsClicked(vaultName, pLabel)
                    },
                    HandleQuotaExceededCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceHandleSyncProblemsClicked(vaultName, pLabel)
                    },
                    RenameCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceRenameClicked(vaultName)
                    },
                    RemoveCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceRemoveClicked(vaultName)
                    },
                    SuspendCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspace_workspaceSuspendClicked(vaultName)
                    },
                    ShowActivityLogCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceShowActivityLogClicked(vaultName)
                    },
                    PropertiesCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspacePropertiesClicked(vaultName)
                    },
                    ManageIgnoreCommand = new Command
                    {
                        Enabled = false,
                        CommandAction = () => vwmWorkspaces_workspaceManageIgnoresClicked(vaultName)
                    },
                    ToggleIgnore = (ignore, state) => vwmWorkspaces_workspaceToggleIgnoreClicked(ignore, state, vaultName)
                };

                // Appended at the end, so the new workspace becomes the last workspace row, just
                // above the import row if that row is visible.
                _workspaces.Add(newWorkspaceViewModel);

                // Uses a full redraw rather than a single-row reload, because the row count
                // changed and the window height must follow it.
                RedrawDashboard();
            }
        }

        /// <summary>
        /// Removes every workspace whose name is in the list; names that are not present are
        /// ignored. The Any check skips the resize and reload when nothing matches. A null list
        /// throws.
        /// </summary>
        public void RemoveWorkspaces(List<string> pVaultNames)
        {
            if (_workspaces.Any(ws => pVaultNames.Contains(ws.Name)))
            {
                _workspaces.RemoveAll(ws => pVaultNames.Contains(ws.Name));
                RedrawDashboard();
            }
        }

        /// <summary>
        /// Changes the owner email without reloading, since the cell does not show the email.
        /// </summary>
        public void SetWorkspaceOwner(string pVaultName, string pEmail)
        {
            WorkspaceViewModel workspaceViewModel = GetWorkspace(pVaultName);

            if (workspaceViewModel != null)
            {
                workspaceViewModel.Email = pEmail;
            }
        }

        /// <summary>
        /// Updates the two permissions without reloading the row; they apply wherever the view
        /// model is read next.
        /// </summary>
        public void SetWorkspaceAccess(string pVaultName, bool pInvitesAllowed, bool pRenameAllowed)
        {
            WorkspaceViewModel workspaceViewModel = GetWorkspace(pVaultName);

            if (workspaceViewModel != null)
            {
                workspaceViewModel.InviteGuestsEnabled = pInvitesAllowed;
                workspaceViewModel.RenameEnabled = pRenameAllowed;
            }
        }
        
        /// <summary>
        /// Reloads the row only when the value really changes, which keeps frequent progress
        /// reports cheap. The cell's bar runs from 0 to 100.
        /// </summary>
        public void SetWorkspaceSyncProgress(string pVaultName, byte pProgress)
        {
            WorkspaceViewModel workspaceViewModel = GetWorkspace(pVaultName);

            if (workspaceViewModel != null)
            {
                if (workspaceViewModel.Progress != pProgress)
                {
                    workspaceViewModel.Progress = pProgress;
                    UpdateTable(workspaceViewModel);
                }
            }
        }

        public void SetWorkspaceDriveLetter(string pVaultName, string pDriveLetter)
        {
        }

        /// <summary>
        /// Follows the same change-then-reload-one-row pattern. A new state can swap the status
        /// icon, tooltip, action link and last-sync text, all of which viewForTableRow derives from
        /// SyncState.
        /// </summary>
        public void SetWorkspaceSyncStatus(string pVaultName, GUISyncState pSyncState)
        {
            WorkspaceViewModel workspaceViewModel = GetWorkspace(pVaultName);

            if (workspaceViewModel != null)
            {
                if (workspaceViewModel.SyncState != pSyncState)
                {
                    workspaceViewModel.SyncState = pSyncState;
                    UpdateTable(workspaceViewModel);
                }
            }
        }

        /// <summary>
        /// The import type changes the vault icon, and it decides whether the last-sync text, ETA
        /// label and static status icon show, since WebDrive workspaces skip all of them.
        /// </summary>
        public void SetWorkspaceImportType(string pVaultName, GUIImportType pType)
        {
            var vwm = GetWorkspace(pVaultName);
            if (vwm != null)
            {
                if (vwm.ImportType != pType)
                {
                    vwm.ImportType = pType;
                    UpdateTable(vwm);
                }
            }
        }

        /// <summary>
        /// Sync problems blank the last-sync text. Unless the workspace is uninitialized or over
        /// quota, they also bring up the handle-problems link.
        /// </summary>
        public void SetWorkspaceHasSyncProblems(string pVaultName, bool pHasSyncProblems)
        {
            var vwm = GetWorkspace(pVaultName);
            if (vwm != null)
            {
                if (vwm.HasSyncProblems != pHasSyncProblems)
                {
                    vwm.HasSyncProblems = pHasSyncProblems;
                    UpdateTable(vwm);
                }
            }
        }

        /// <summary>
        /// Matches on Name, like GetWorkspace. A change reloads the row, so the quota link appears
        /// or disappears; only the import link outranks it.
        /// </summary>
        public void SetWorkspaceHasQuotaExceeded(string pName, bool pHasQuotaExceeded)
        {
            var vwm = GetWorkspaceByName(pName);
            if (vwm != null)
            {
                if (vwm.QuotaExceeded != pHasQuotaExceeded)
                {
                    vwm.QuotaExceeded = pHasQuotaExceeded;
                    UpdateTable(vwm);
                }
            }

        }

        /// <summary>
        /// The timestamp feeds the last-sync label, which shows only for initialized, non-WebDrive
        /// workspaces without problems.
        /// </summary>
        public void SetWorkspaceLastUpdateDStamp(string pVaultName, DateTime pLastUpdateDStamp)
        {
            var viewModel = GetWorkspace(pVaultName);
            if (viewModel != null)
            {
                if (viewModel.LastUpdated != pLastUpdateDStamp)
                {
                    viewModel.LastUpdated = pLastUpdateDStamp;
                    UpdateTable(viewModel);
                }
            }
        }

        /// <summary>
        /// The initialization state gates most of the cell: text color, import link, spinner, icons
        /// and tooltips.
        /// </summary>
        public void SetWorkspaceInitializeStatus(string pVaultName, GUIWorkspaceInitializeState pInitializeState)
        {
            var viewModel = GetWorkspace(pVaultName);
            if (viewModel != null)
            {
                if (viewModel.InitalizeState != pInitializeState)
                {
                    viewModel.InitalizeState = pInitializeState;
                    UpdateTable(viewModel);
                }
            }
        }

        /// <summary>
        /// Always reloads the row, even when the time is unchanged. The short form uses the
        /// TimeSpan "g" format, so 1 hour 5 minutes 30 seconds becomes "1:05:30". The readable
        /// tooltip text is what viewForTableRow puts on the ETA label and appends to the syncing
        /// tooltip.
        /// </summary>
        public void SetWorkspaceTimeLeft(string pVaultName, TimeSpan pTimeLeft)
        {
            var viewModel = GetWorkspace(pVaultName);
            if (viewModel != null)
            {
                viewModel.TimeLeft = pTimeLeft.ToString("g");
                viewModel.TimeLeftTooltip = pTimeLeft.GetReadableTimespan();
                UpdateTable(viewModel);
            }
        }

        /// <summary>
        /// Records the ignore entry's active flag under its text for this vault. Unknown vaults are
        /// skipped, and the table is not reloaded.
        /// </summary>
        public void AddIgnoreFile(string pIgnore, bool pActive, string pVaultName)
        {
            WorkspaceViewModel workspaceViewModel = GetWorkspace(pVaultName);
            if (workspaceViewModel != null)
            {
                workspaceViewModel.QuickIgnores[pIgnore] = pActive;
            }
        }

        /// <summary>
        /// Drops the entry for this ignore text; unknown vaults are skipped and no reload follows.
        /// </summary>
        public void RemoveIgnoreFile(string pIgnore, string pVaultName)
        {
            WorkspaceViewModel ws = GetWorkspace(pVaultName);
            if (ws != null)
            {
                ws.QuickIgnores.Remove(pIgnore);
            }
        }

        public void SetIgnoreActiveStatus(string pIgnore, bool pActive, string pVaultName)
        {
        }

        /// <summary>
        /// Wraps the id in a new NSString and goes through the property setter. The setter raises
        /// change notifications and disposes the previous string.
        /// </summary>
        public void SetTheftGuardId(string pId)
        {
            TheftGuardId = new NSString(pId);
        }

        /// <summary>
        /// Stores the flag for workspaces added later and copies it into each existing one, without
        /// reloading rows.
        /// </summary>
        public void SetFileserverRemovalEnabled(bool pEnabled)
        {
            _blnWorkspaceRemovalEnabled = pEnabled;
            foreach (var ws in _workspaces)
            {
                ws.RemovalEnabled = pEnabled;
            }
        }

        /// <summary>
        /// Takes the same route as SetTheftGuardId: the property setter notifies bindings of both
        /// the raw value and the formatted text.
        /// </summary>
        public void SetComputerDescription(string pDescription)
        {
            ComputerDescription = new NSString(pDescription);
        }

        /// <summary>
        /// Besides setting the label, it rebuilds the commands and the ToggleIgnore delegate. The
        /// closures built in AddWorkspace captured the old label and would keep passing it to the
        /// import, help and sync-problem forwarders. The rebuilt commands start disabled again, and
        /// then the row is reloaded.
        /// </summary>
        public void SetWorkspaceLabel(string pVaultName, string pNewLabel)
        {
            WorkspaceViewModel wvm = GetWorkspace(pVaultName);
            if (wvm != null)
            {
                wvm.Label = pNewLabel;
                wvm.OpenCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceOpenClicked(pVaultName)
                };
                wvm.OpenWebInterfaceCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceOpenWebInterfaceClicked(pVaultName)
                };
                wvm.MainImportVaultCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceMainImportClicked(pVaultName, pNewLabel)
                };
                wvm.ImportAsSyncedVaultCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceImportAsSyncedVaultClicked(pVaultName, pNewLabel)
                };
                wvm.ImportAsSyncedFolderCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceImportAsSyncedFolderClicked(pVaultName, pNewLabel)
                };
                wvm.ImportAsWebDriveCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceImportAsWebDriveClicked(pVaultName, pNewLabel)
                };
                wvm.GetHelpCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceGetHelpClicked(pVaultName, pNewLabel)
                };
                wvm.RetryCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceRetryClicked(pVaultName)
                };
                wvm.SyncNowCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceSyncNowClicked(pVaultName)
                };
                wvm.ConnectCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceConnectClicked(pVaultName)
                };
                wvm.DisconnectCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceDisconnectClicked(pVaultName)
                };
                wvm.InviteGuestsCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceInviteGuestsClicked(pVaultName)
                };
                wvm.UsersAndPermissionsCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceUsersAndPermissionsClicked(pVaultName)
                };
                wvm.HandleSyncProblemsCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceHandleSyncProblemsClicked(pVaultName, pNewLabel)
                };
                wvm.RenameCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceRenameClicked(pVaultName)
                };
                wvm.RemoveCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceRemoveClicked(pVaultName)
                };
                wvm.SuspendCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspace_workspaceSuspendClicked(pVaultName)
                };
                wvm.ShowActivityLogCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceShowActivityLogClicked(pVaultName)
                };
                wvm.PropertiesCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspacePropertiesClicked(pVaultName)
                };
                wvm.ManageIgnoreCommand = new Command
                {
                    Enabled = false,
                    CommandAction = () => vwmWorkspaces_workspaceManageIgnoresClicked(pVaultName)
                };
                wvm.ToggleIgnore = (ignore, state) => vwmWorkspaces_workspaceToggleIgnoreClicked(ignore, state, pVaultName); 
                // Reloads only this row so the new label shows.
                UpdateTable(wvm);
            }
        }

        /// <summary>
        /// A change in row count needs a full redraw, which resizes the window and reloads the
        /// table; an unchanged value does nothing.
        /// </summary>
        public void SetImportRowVisable(bool pVisible)
        {
            if (_importRowVisible != pVisible)
            {
                _importRowVisible = pVisible;
                RedrawDashboard();
            }
        }

        public void SetAllowSpinnerAnimation(bool allowAnimation)
        {
            _allowAnimation = allowAnimation;
        }

        /// <summary>
        /// Sets the quota flag without reloading the row, unlike SetWorkspaceHasQuotaExceeded; the
        /// change shows on the next reload of that row.
        /// </summary>
        public void SetQuotaExceeded(string pName, bool pExceeded)
        {
            var wvm = GetWorkspaceByName(pName);
            if (wvm != null)
            {
                wvm.QuotaExceeded = pExceeded;
            }
        }

        /// <summary>
        /// Redraws only on change, which refreshes the import row's show or hide text.
        /// </summary>
        public void SetShowUnimportedVaults(bool pValue)
        {
            if (_blnShowUnimportedVaults != pValue)
            {
                _blnShowUnimportedVaults = pValue;
                RedrawDashboard();
            }
        }

        #endregion IDashboard

        #region IForm

        /// <summary>
        /// IForm callers get this controller itself.
        /// </summary>
        public IForm WrappedInterface
        {
            get { return this; }
        }
        #endregion IForm

        /// <summary>
        /// Forwards a workspace's ToggleIgnore delegate, keeping the event's title, state, vault
        /// name order.
        /// </summary>
        void vwmWorkspaces_workspaceToggleIgnoreClicked(string pTitle, bool pState, string pVaultName)
        {
            if (workspaceToggleIgnoreClicked != null)
            {
                workspaceToggleIgnoreClicked(pTitle, pState, pVaultName);
            }
        }

        void vwmWorkspaces_workspaceSyncNowClicked(string pVaultName)
        {
            if (workspaceSyncNowClicked != null)
            {
                workspaceSyncNowClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceShowActivityLogClicked(string pVaultName)
        {
            if (workspaceShowActivityLogClicked != null)
            {
                workspaceShowActivityLogClicked(pVaultName);
            }
        }

        /// <summary>
        /// Also serves the quota and sync-problem action links. The label is accepted to fit the
        /// two-string link action, but only the vault name goes to the event.
        /// </summary>
        void vwmWorkspaces_workspaceHandleSyncProblemsClicked(string pVaultName, string pLabel)
        {
            if (workspaceHandleSyncProblemsClicked != null)
            {
                workspaceHandleSyncProblemsClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceRemoveClicked(string pVaultName)
        {
            if (workspaceRemoveClicked != null)
            {
                workspaceRemoveClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceRenameClicked(string pVaultName)
        {
            if (workspaceRenameClicked != null)
            {
                workspaceRenameClicked(pVaultName);
            }
        }

        void vwmWorkspace_workspaceSuspendClicked(string pVaultName)
        {
            if (workspaceSuspendClicked != null)
            {
                workspaceSuspendClicked(pVaultName);
            }
        }

        void vwmWorkspace_workspaceRenameClicked(string pVaultName)
        {
            if (workspaceRenameClicked != null)
            {
                workspaceRenameClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspacePropertiesClicked(string pVaultName)
        {
            if (workspacePropertiesClicked != null)
            {
                workspacePropertiesClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceOpenClicked(string pVaultName)
        {
            if (workspaceOpenClicked != null)
            {
                workspaceOpenClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceRetryClicked(string pVaultName)
        {
            if (workspaceRetryClicked != null)
            {
                workspaceRetryClicked(pVaultName);
            }
        }

        /// <summary>
        /// Serves the action-required, low-disk-space and open-failed links; only the vault name
        /// reaches the event.
        /// </summary>
        void vwmWorkspaces_workspaceGetHelpClicked(string pVaultName, string pLabel)
        {
            if (workspaceGetHelpClicked != null)
            {
                workspaceGetHelpClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceOpenWebInterfaceClicked(string pVaultName)
        {
            if (workspaceOpenWebInterfaceClicked != null)
            {
                workspaceOpenWebInterfaceClicked(pVaultName);
            }
        }

        /// <summary>
        /// The two-parameter import forwarders pass the label through, so their events receive the
        /// label captured when the command or link was built.
        /// </summary>
        void vwmWorkspaces_workspaceImportAsSyncedVaultClicked(string pVaultName, string pLabel)
        {
            if (workspaceImportAsSyncedVaultClicked != null)
            {
                workspaceImportAsSyncedVaultClicked(pVaultName, pLabel);
            }
        }

        void vwmWorkspaces_workspaceImportAsWebDriveClicked(string pVaultName, string pLabel)
        {
            if (workspaceImportAsWebDriveClicked != null)
            {
                workspaceImportAsWebDriveClicked(pVaultName, pLabel);
            }
        }

        /// <summary>
        /// Target of both the main import command and the import link on uninitialized workspace
        /// rows.
        /// </summary>
        void vwmWorkspaces_workspaceMainImportClicked(string pVaultName, string pLabel)
        {
            if (workspaceMainImportClicked != null)
            {
                workspaceMainImportClicked(pVaultName, pLabel);
            }
        }

        void vwmWorkspaces_workspaceImportAsSyncedFolderClicked(string pVaultName, string pLabel)
        {
            if (workspaceImportAsSyncedFolderClicked != null)
            {
                workspaceImportAsSyncedFolderClicked(pVaultName, pLabel);
            }
        }

        void vwmWorkspaces_workspaceManageIgnoresClicked(string pVaultName)
        {
            if (workspaceManageIgnoresClicked != null)
            {
                workspaceManageIgnoresClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceInviteGuestsClicked(string pVaultName)
        {
            if (workspaceInviteGuestsClicked != null)
            {
                workspaceInviteGuestsClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceUsersAndPermissionsClicked(string pVaultName)
        {
            if (workspaceUsersAndPermissionsClicked != null)
            {
                workspaceUsersAndPermissionsClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceDisconnectClicked(string pVaultName)
        {
            if (workspaceDisconnectClicked != null)
            {
                workspaceDisconnectClicked(pVaultName);
            }
        }

        void vwmWorkspaces_workspaceConnectClicked(string pVaultName)
        {
            if (workspaceConnectClicked != null)
            {
                workspaceConnectClicked(pVaultName);
            }
        }

        /// <summary>
        /// A single click on any row at or past the workspace count, which is the import row,
        /// toggles the unimported-vaults setting. A click on empty space gives ClickedRow -1, which
        /// never reaches that branch.
        /// </summary>
        void WorkspaceTable_Activated(object sender, EventArgs e)
        {
            NSTableView table = sender as NSTableView;
            if (table != null)
            {
                // Exceptions are swallowed so that a failing event handler does not escape the
                // click callback.
                try
                {
                    if (table.ClickedRow >= _workspaces.Count)
                    {
                        ShowHideUnimportedVaults();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Double-clicking a workspace row raises the open event with that workspace's name. A
        /// double-click on empty space gives ClickedRow -1; ElementAt throws for it, the empty
        /// catch absorbs the exception, and nothing is raised.
        /// </summary>
        void WorkspaceTable_DoubleClick(object sender, EventArgs e)
        {
            NSTableView table = sender as NSTableView;
            if (table != null)
            {
                try
                {
                    if (table.ClickedRow < _workspaces.Count)
                    {
                        if (workspaceOpenClicked != null)
                            workspaceOpenClicked(_workspaces.ElementAt((int)table.ClickedRow).Name);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Row height is fixed. RedrawDashboard assumes the same 32 points, plus 2 per row, when it
        /// sizes the window, so both must change together.
        /// </summary>
        [Export("tableView:heightOfRow:")]
        public nfloat tableViewHeightOfRow(NSTableView tableView, nint row)
        {
            return 32.0f;
        }

        /// <summary>
        /// Returns one row per workspace, plus the import row when it is visible. For example, 3
        /// workspaces with the import row shown give 4 rows.
        /// </summary>
        [Export("numberOfRowsInTableView:")]
        public nint numberOfRowsInTableView (NSTableView tableView) 
        {
            return _workspaces.Count + (_importRowVisible ? 1 : 0);
        }

        /// <summary>
        /// Builds the cell for a row. Rows below the workspace count get a filled-in Vault cell,
        /// and the row after them gets the ImportVault cell. Null is returned when the made view is
        /// not the expected cell type or when an exception is logged.
        /// </summary>
        [Export("tableView:viewForTableColumn:row:")]
        public NSView viewForTableRow (NSTableView tableView, NSTableColumn column, nint row)
        {
            NSView cellView;
            try
            {
                if (row < _workspaces.Count)
                {
                    // The nint row is converted to int through its string form; the check above
                    // keeps it inside the list.
                    var workspace = _workspaces.ElementAt(int.Parse(row.ToString()));
                    var view = tableView.MakeView("Vault", this) as WorkspaceViewCell;
                    if (workspace != null && view != null)
                    {
                        // The cell keeps the view model itself, so it can reach that workspace's
                        // commands and flags directly.
                        view.CurrentModel = workspace;

                        view.VaultLabel.StringValue = workspace.Label;
                        view.VaultName = workspace.Name;
                        // Text is black only for initialized workspaces; every other
                        // initialization state shows gray.
                        view.VaultLabel.TextColor =
                            workspace.InitalizeState == GUIWorkspaceInitializeState.Initialized
                                ? NSColor.Black
                                : NSColor.Gray;
                            
                        // Last-sync text shows only for an initialized, non-WebDrive workspace.
                        // Sync problems, action required or low disk space each blank it.
                        if (workspace.InitalizeState == GUIWorkspaceInitializeState.Initialized &&
                            workspace.ImportType != GUIImportType.WebDrive && !workspace.HasSyncProblems &&
                            workspace.SyncState != GUISyncState.ActionRequired &&
                            workspace.SyncState != GUISyncState.LowLocalDiskSpace)
                        {
                            view.LastSyncLabel.StringValue = DateTimeToLastUpdatedOnString(workspace.LastUpdated);
                        }
                        else
                        {
                            view.LastSyncLabel.StringValue = "";
                        }

                        // Progress is stored as a byte, but the bar's range is set to 0 to 100.
                        view.Progressbar.Max = 100;
                        view.Progressbar.Current = workspace.Progress;

                        // The link is hidden first because cells are reused; at most one of the
                        // branches below turns it back on.
                        view.ActionLink.Hidden = true;

                        // Link precedence runs: import on uninitialized rows, then quota exceeded,
                        // sync problems, action required, low disk space, and finally open error.
                        // For example, an initialized workspace with both QuotaExceeded and
                        // HasSyncProblems shows only the quota link.
                        if (workspace.InitalizeState == GUIWorkspaceInitializeState.NotInitialized)
                        {
                            // The import text depends on whether synced-folder importing is
                            // allowed; both texts call the same main import forwarder.
                            if (workspace.AllowImportAsSynchronizedFolder)
                            {
                                view = HandleActionLink(view, LocalizedStrings.Dashboard_mniContextImportAsSyncedFolder,
                                    vwmWorkspaces_workspaceMainImportClicked);
                            }
                            else
                            {
                                view = HandleActionLink(view,
                                    LocalizedStrings.Dashboard_mniContextImportAsSyncedVault,
                                    vwmWorkspaces_workspaceMainImportClicked);
                            }
                        }
                        else if (workspace.QuotaExceeded)
                        {
                            view = HandleActionLink(view, LocalizedStrings.QuotaExceeded,
                                vwmWorkspaces_workspaceHandleSyncProblemsClicked);
                        }
                        else if (workspace.HasSyncProblems)
                        {
                            view = HandleActionLink(view, LocalizedStrings.Dashboard_mniContextHandleSyncProblems,
                                vwmWorkspaces_workspaceHandleSyncProblemsClicked);
                        }
                        else if (workspace.SyncState == GUISyncState.ActionRequired)
                        {
                            view = HandleActionLink(view, LocalizedStrings.ActionRequired,
                                vwmWorkspaces_workspaceGetHelpClicked);
                        }
                        else if (workspace.SyncState == GUISyncState.LowLocalDiskSpace)
                        {
                            view = HandleActionLink(view, LocalizedStrings.LowLocalDiskSpace,
                                vwmWorkspaces_workspaceGetHelpClicked);
                        }
                        else if (workspace.InitalizeState == GUIWorkspaceInitializeState.Error)
                        {
                            view = HandleActionLink(view, LocalizedStrings.OpenFailed,
                                vwmWorkspaces_workspaceGetHelpClicked);
                        }

                        // Set on every build, so a reused cell's spinner always runs as an
                        // indeterminate indicator.
                        view.ActivitySpinner.IsIndeterminate = true;
                        
                        // The status image, progress bar and spinner share one tooltip, built
                        // three times from the same inputs.
                        view.SyncStatusImage.ToolTip = GetStatusTooltipText(workspace.TimeLeftTooltip,
                            workspace.InitalizeState, workspace.SyncState, workspace.ImportType);
                        view.Progressbar.ToolTip = GetStatusTooltipText(workspace.TimeLeftTooltip,
                            workspace.InitalizeState, workspace.SyncState, workspace.ImportType);
                        view.ActivitySpinner.ToolTip = GetStatusTooltipText(workspace.TimeLeftTooltip,
                            workspace.InitalizeState, workspace.SyncState, workspace.ImportType);

                        // The ETA label shows only while an initialized, non-WebDrive workspace is
                        // synchronizing. Its text is blank spaces, and the remaining time lives in
                        // its tooltip.
                        view.ProgressETALabel.Hidden =
                            !(workspace.InitalizeState == GUIWorkspaceInitializeState.Initialized &&
                              workspace.SyncState == GUISyncState.Synchronizing &&
                              workspace.ImportType != GUIImportType.WebDrive);
                        view.ProgressETALabel.ToolTip = workspace.TimeLeftTooltip ?? "";
                        view.ProgressETALabel.StringValue = "          ";
                        
                        view.MenuButton.Image = NSImage.ImageNamed(NSImageName.ActionTemplate);
                        view.MenuButton.ImagePosition = NSCellImagePosition.ImageOnly;

                        // These two helpers touch separate subviews: the status indicators and the
                        // vault image.
                        SetStatusIcon(view, workspace.InitalizeState, workspace.ImportType, workspace.SyncState);
                        SetImportTypeIcon(view, workspace.InitalizeState, workspace.ImportType);

                        return view;
                    }
                }
                else
                {
                    // The import row's button text reflects the current show/hide flag, and
                    // clicking it toggles that flag through ShowHideUnimportedVaults.
                    var view = tableView.MakeView("ImportVault", this) as WorkspaceImportCell;
                    if (view != null)
                    {
                        if (_blnShowUnimportedVaults)
                        {
                            view.Label.StrButtonText =
                                new NSString(LocalizedStrings.Dashboard_HideUnimportedVaults);
                        }
                        else
                        {
                            view.Label.StrButtonText =
                                new NSString(LocalizedStrings.Dashboard_ShowUnimportedVaults);
                        }

                        view.Label.Color = "FF404040";

                        view.ImportClickedAction = ShowHideUnimportedVaults;

                        view.Image.Image = Icons.Instance.import;

                        return view;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged, and the method falls through to return null for this row.
                log.Error("Exception in creating dashboard table.", ex);
            }
            cellView = null;
            return cellView;
        }

        /// <summary>
        /// Reveals the cell's action link with the given text and stores the two-string handler the
        /// cell runs on click. It returns the same cell so callers can reassign it.
        /// </summary>
        WorkspaceViewCell HandleActionLink(WorkspaceViewCell pViewCell, string pLinkText, Action<string, string> pLinkClickAction)
        {
            pViewCell.ActionLink.Hidden = false;
            pViewCell.ActionLink.StrButtonText = new NSString(pLinkText);
            pViewCell.ActionLink.Color = "FF808080";
            pViewCell.ActionLinkClickedAction = pLinkClickAction;

            return pViewCell;
        }

        /// <summary>
        /// A bound key-value property. A change announces both this key and theftGuardText, because
        /// the text property is formatted from the same field and bindings on it would otherwise
        /// stay stale.
        /// </summary>
        public NSString TheftGuardId
        {
            [Export("theftGuardId")]
            get
            {
                return _strTheftGuardId;
            }
            [Export("setTheftGuardId:")]
            set
            {
                if (value != _strTheftGuardId)
                {
                    WillChangeValue("theftGuardId");

                    WillChangeValue("theftGuardText");
                    // The previous NSString is disposed before the field is replaced, so a string
                    // passed in earlier must not be used after a new one is set.
                    if (_strTheftGuardId != null) _strTheftGuardId.Dispose();
                    _strTheftGuardId = value;
                    DidChangeValue("theftGuardText");

                    DidChangeValue("theftGuardId");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as TheftGuardId, here for the computer description and its
        /// formatted text key.
        /// </summary>
        public NSString ComputerDescription
        {
            [Export("computerDescription")]
            get
            {
                return _strComputerDescription;
            }
            [Export("setComputerDescription:")]
            set
            {
                if (value != _strComputerDescription)
                {
                    WillChangeValue("computerDescription");

                    WillChangeValue("computerDescriptionText");
                    if (_strComputerDescription != null) _strComputerDescription.Dispose();
                    _strComputerDescription = value;
                    DidChangeValue("computerDescriptionText");

                    DidChangeValue("computerDescription");
                }
            }
        }

        /// <summary>
        /// Built on every read from the localized format and the current id, with an empty string
        /// when no id is set; each read returns a new NSString.
        /// </summary>
        [Export("theftGuardText")]
        public NSString TheftGuardText
        {
            get
            {
                return new NSString(
                    string.Format(LocalizedStrings.Dashboard_txbTheftGuard, _strTheftGuardId ?? ""));
            }
        }

        /// <summary>
        /// Built like TheftGuardText, from the description field.
        /// </summary>
        [Export("computerDescriptionText")]
        public NSString ComputerDescriptionText
        {
            get
            {
                return new NSString(
                    string.Format(LocalizedStrings.Dashboard_txbComputerDescription,
                        _strComputerDescription ?? ""));
            }
        }

        /// <summary>
        /// Backing strings owned by this controller; the setters and Dispose release them.
        /// </summary>
        private NSString _strTheftGuardId;
        private NSString _strComputerDescription;

        /// <summary>
        /// A write-only switch. A change is stored for later AddWorkspace calls and copied into
        /// each existing workspace, without reloading rows; an unchanged value is ignored.
        /// </summary>
        public bool AllowImportAsWebDrive
        {
            set
            {
                if (_allowImportAsWebDrive != value)
                {
                    _allowImportAsWebDrive = value;
                    foreach (var ws in _workspaces)
                    {
                        ws.AllowImportAsWebDrive = value;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern. This flag also decides whether the import link on
        /// uninitialized rows reads as synced folder or synced vault.
        /// </summary>
        public bool AllowImportAsSynchronizedFolder
        {
            set
            {
                if (_allowImportAsSyncedFolder != value)
                {
                    _allowImportAsSyncedFolder = value;
                    foreach (var ws in _workspaces)
                    {
                        ws.AllowImportAsSynchronizedFolder = value;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same store-and-copy pattern for the general import permission.
        /// </summary>
        public bool AllowImporting
        {
            set
            {
                if (_allowImporting != value)
                {
                    _allowImporting = value;
                    foreach (var ws in _workspaces)
                    {
                        ws.AllowImporting = value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the description on every workspace and reloads each row one at a time; with no
        /// workspaces, nothing happens.
        /// </summary>
        public void SetMainImportDescription(string pDescription)
        {
            foreach (var wvm in _workspaces)
            {
                wvm.MainImportDescription = pDescription;
                UpdateTable(wvm);
            }
        }

        /// <summary>
        /// On explicit disposal, it detaches the table handlers added in AwakeFromNib, then
        /// releases the owned strings and the outlets before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                WorkspaceTable.Activated -= WorkspaceTable_Activated;
                WorkspaceTable.DoubleClick -= WorkspaceTable_DoubleClick;

                this.SafeDispose(_strTheftGuardId, _strComputerDescription);
                ReleaseDesignerOutlets();
            }

            base.Dispose(disposing);
        }

        private bool _mainImportDescription;
        /// <summary>
        /// Backing values for the write-only import properties; AddWorkspace copies them into each
        /// new workspace.
        /// </summary>
        private bool _allowImporting;
        private bool _allowImportAsWebDrive;
        private bool _allowImportAsSyncedFolder;

        #region - Constructors -
        
        // Called when created from unmanaged code
        public DashboardController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardController(NSCoder coder) : base(coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public DashboardController() : base("Dashboard")
        {
        }
        #endregion

        /// <summary>
        /// Runs the one-time setup guarded by _isOpen: colors, trial banner, brand logo and table
        /// wiring. Handlers are removed before being added, so a repeated subscription cannot
        /// stack.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (!_isOpen)
            {
                BannerView.Color = BrandSettings.BrandColor;
                // Body and header colors are fixed. Only the banner and the trial view follow the
                // brand color, and SetTheme can override those.
                BodyView.Color = "#FFEFEFEF";
                HeaderView.Color = "#FFFFFFFF";
                TrialView.Color = BrandSettings.BrandColor;
                TrialView.HoverColor = "#FFDADADA";

                // Accounts may have been added before the nib loaded, so the banner is computed
                // here as well.
                UpdateTrial();

                var logoImage = Icons.Instance.logo;
                logoImage.Size = new CGSize(210f, 40f);
                Logo.Image = logoImage;

                BannerView.NeedsDisplay = true;
                BodyView.NeedsDisplay = true;
                HeaderView.NeedsDisplay = true;

                // Gives the custom table a back-reference to this controller.
                WorkspaceTable.DashboardRef = this;
                WorkspaceTable.Activated -= WorkspaceTable_Activated;
                WorkspaceTable.Activated += WorkspaceTable_Activated;
                WorkspaceTable.DoubleClick -= WorkspaceTable_DoubleClick;
                WorkspaceTable.DoubleClick += WorkspaceTable_DoubleClick;
            }

            // From here on, RedrawDashboard may resize the window.
            _isOpen = true;
        }

        //strongly typed window accessor
        public new Dashboard Window
        {
            // Casts the base window; a window of any other type throws here.
            get
            {
                return (Dashboard)base.Window;
            }
        }


        /// <summary>
        ///     Updates the trial info for the user.
        /// </summary>
        private void UpdateTrial()
        {
            // The banner is hidden when there are no accounts, or when no logged-on account has a
            // trial or a purchase link. Offline accounts do not count in the second test.
            TrialView.Hidden = _accounts.Count == 0 || !_accounts.Where(a => a.LogonStatus == GUILogonState.LoggedOn).Any(a => a.ShowPurchaseLink || a.TrialEnabled);

            if (!TrialView.Hidden)
            {
                // The trial test looks at all accounts, but the minimum is taken only over
                // logged-on ones. A visible banner guarantees at least one logged-on account, so
                // Min always has an element.
                var hasTrial = _accounts.Any(a => a.TrialEnabled);
                if (hasTrial)
                {
                    var minDaysAccount = _accounts.Where(a => a.LogonStatus == GUILogonState.LoggedOn).Min(acc => acc.DaysRemaining);

                    string trialString;

                    // The day count picks the text: 0 gives the expires-today text, 1 the one-day
                    // form, 5 the plural form with 5, and a negative count such as -2 the expired
                    // text.
                    if (minDaysAccount == 0)
                        trialString = LocalizedStrings.Dashboard_txbTrialExpiresTodayText;
                    else if (minDaysAccount == 1)
                        trialString = string.Format(LocalizedStrings.Dashboard_txbTrialText_Oneday, minDaysAccount);
                    else if (minDaysAccount > 0)
                        trialString = string.Format(LocalizedStrings.Dashboard_txbTrialText, minDaysAccount);
                    else
                        trialString = LocalizedStrings.Dashboard_txbTrialExpired;

                    TrialButton.Title = trialString;
                }
                else
                {
                    // With no trial on any account, the banner only offers a purchase.
                    TrialButton.Title = LocalizedStrings.Dashboard_lnkTrialPurchase;
                }
            }
        }

        /// <summary>
        /// Both workspace lookups match on Name. SingleOrDefault returns null when the name is
        /// missing and throws if two workspaces share it, which AddWorkspace prevents.
        /// </summary>
        private WorkspaceViewModel GetWorkspace(string pVaultName)
        {
            return _workspaces.SingleOrDefault(ws => ws.Name == pVaultName);
        }

        private WorkspaceViewModel GetWorkspaceByName(string name)
        {
            return _workspaces.SingleOrDefault(ws => ws.Name == name);
        }

        /// <summary>
        /// Returns null for an unknown email; AddAccount keeps emails unique, so at most one entry
        /// can match.
        /// </summary>
        private AccountViewModel GetAccount(string pEmail)
        {
            return _accounts.SingleOrDefault(acc => acc.Email == pEmail);
        }

        /// <summary>
        /// Flips the flag before raising the event, so handlers see the new value. It does not
        /// redraw by itself.
        /// </summary>
        private void ShowHideUnimportedVaults()
        {
            _blnShowUnimportedVaults = !_blnShowUnimportedVaults;
            if (showHideUnimportedVaultsClicked != null)
            {
                showHideUnimportedVaultsClicked(_blnShowUnimportedVaults);
            }
        }

        /// <summary>
        /// Resizes the window to fit the rows and reloads the whole table, but only after
        /// AwakeFromNib and while the window is visible. The height above the table is the window
        /// height minus the scroll view's height.
        /// </summary>
        private void RedrawDashboard()
        {
            if (_isOpen)
            {
                if (Window != null && Window.IsVisible)
                {
                    var currentWinSize = Window.Frame.Size;
                    var headerHeight = currentWinSize.Height - WorkspaceTable.EnclosingScrollView.Frame.Size.Height;

                    // Falls back to 200 points when the scroll view is taller than the window
                    // frame.
                    if (headerHeight < 0)
                        headerHeight = 200; //Just in case the screensize is retina.

                    // The largest table height that fits is the screen's visible height minus that
                    // header height.
                    var noneDashboardHeight = Window.Screen.VisibleFrame.Size.Height - headerHeight;

                    nfloat workspacesHeight = 0;
                    if (_workspaces.Count > 0 || _importRowVisible)
                    {
                        // Each row takes 32 points plus 2 of spacing. For example, 3 workspaces
                        // with the import row give 4 rows, and 4 times 34 is 136 points.
                        workspacesHeight +=
                            32 * (_workspaces.Count + (_importRowVisible ? 1 : 0)) +
                            2 * (_workspaces.Count + (_importRowVisible ? 1 : 0));
                    }

                    // The height is capped at the available screen height; rows beyond that
                    // scroll.
                    if (workspacesHeight >= noneDashboardHeight)
                    {
                        workspacesHeight = noneDashboardHeight;
                    }

                    var pos = Window.Frame.Location;
                    // Resizes when the body and table heights differ. The content becomes 137 plus
                    // the table height and the body 49 plus it, so the 136-point example gives 273
                    // and 185. The origin captured before resizing is set again afterwards.
                    if (BodyView.Frame.Height - workspacesHeight != 0)
                    {
                        Window.SetContentSize(new CGSize(currentWinSize.Width, 137 + workspacesHeight));
                        Window.SetFrameOrigin(new CGPoint(pos.X, pos.Y));
                        BodyView.SetFrameSize(new CGSize(BodyView.Frame.Width, 49 + workspacesHeight));
                        WorkspaceTable.EnclosingScrollView.SetFrameSize(new CGSize(
                            WorkspaceTable.EnclosingScrollView.Frame.Width, workspacesHeight));
                    }

                    // The reload runs even when no resize was needed, so row content always
                    // refreshes.
                    WorkspaceTable.ReloadData();
                }
            }
        }

        /// <summary>
        /// TrialClicked calls this with the email of the chosen trial account.
        /// </summary>
        private void vwmAccount_purchaseClicked(string pEmail)
        {
            if (accountPurchaseClicked != null)
            {
                accountPurchaseClicked(pEmail);
            }
        }

        /// <summary>
        /// Updates the model table.
        /// </summary>
        /// <param name="pWVM">The WorkspaceViewModel</param>
        private void UpdateTable(WorkspaceViewModel pWVM)
        {
            // Skips the refresh when getClosed reports true. Otherwise it reloads only column 0 of
            // this model's row; a model no longer in the list falls back to reloading every row
            // instead of passing index -1.
            if (!getClosed())
            {
                var index = _workspaces.IndexOf(pWVM);
                if (index == -1) //Not in list, so reloadData to stop any crashes.
                {
                    WorkspaceTable.ReloadData();
                    return;
                }

                WorkspaceTable.ReloadData(new NSIndexSet(index), new NSIndexSet(0));
            }
        }

        /// <summary>
        /// Formats the stamp with the current user's short date-time pattern and inserts it into
        /// the localized last-updated text.
        /// </summary>
        private static string DateTimeToLastUpdatedOnString(DateTime pLastUpdateDStamp)
        {
            var dtfmt = Utilities.DateTimeFormatter.GetShortDateTimeFormatFromCurrentWindowsUser();
            return string.Format(LocalizedStrings.Dashboard_txbLastUpdatedOn, pLastUpdateDStamp.ToString(dtfmt));
        }

        /// <summary>
        /// The tooltip depends first on initialization: in progress gives the opening text, error
        /// gives open failed, and not initialized gives an empty string. Initialized WebDrive
        /// workspaces also get an empty string. Others map their sync state, and any unlisted
        /// state, such as UpToDate, falls back to the in-sync text.
        /// </summary>
        private NSString GetStatusTooltipText(string tooltipEta, GUIWorkspaceInitializeState pInitializeState, GUISyncState pSyncState, GUIImportType pImportType)
        {
            string statusText = "";
            if (pInitializeState == GUIWorkspaceInitializeState.InProgess)
            {
                statusText = LocalizedStrings.Opening;
            }
            else if (pInitializeState == GUIWorkspaceInitializeState.Error)
            {
                statusText = LocalizedStrings.OpenFailed;
            }
            else if (pInitializeState == GUIWorkspaceInitializeState.Initialized)
            {
                if (pImportType != GUIImportType.WebDrive)
                {
                    switch (pSyncState)
                    {
                        case GUISyncState.ActionRequired:
                            statusText = LocalizedStrings.ActionRequired;
                            break;
                        case GUISyncState.NoConnection:
                            statusText = LocalizedStrings.NoConnection;
                            break;
                        case GUISyncState.NoAccess:
                            statusText = LocalizedStrings.NoAccess;
                            break;
                        case GUISyncState.QuotaExceeded:
                            statusText = LocalizedStrings.QuotaExceeded;
                            break;
                        case GUISyncState.UserDisconnected:
                            statusText = LocalizedStrings.UserDisconnected;
                            break;
                        case GUISyncState.Synchronizing:
                            // While syncing, a non-empty ETA goes on a second line after the
                            // syncing text; an empty or null ETA adds nothing.
                            var timeLeftTooltip = string.IsNullOrEmpty(tooltipEta) ? "" : Environment.NewLine + tooltipEta;
                            statusText = LocalizedStrings.Syncing + timeLeftTooltip;
                            break;
                        case GUISyncState.NotInSync:
                            statusText = LocalizedStrings.NotInSync;
                            break;
                        case GUISyncState.NotPaid:
                            statusText = LocalizedStrings.NotPaid;
                            break;
                        case GUISyncState.LookingForChanges:
                            statusText = LocalizedStrings.LookingForChanges;
                            break;
                        case GUISyncState.LowLocalDiskSpace:
                            statusText = LocalizedStrings.LowLocalDiskSpace;
                            break;
                        case GUISyncState.UnableToSync:
                            statusText = LocalizedStrings.UnableToSync;
                            break;
                        case GUISyncState.UserActionRequired:
                            statusText = LocalizedStrings.UserActionRequired;
                            break;
                        default:
                            statusText = LocalizedStrings.InSync;
                            break;
                    }
                }
            }
            return new NSString(statusText);
        }

        /// <summary>
        /// Uninitialized workspaces and unlisted import types hide the vault image. The three known
        /// types set their icon and size it to 20 by 20.
        /// </summary>
        private void SetImportTypeIcon(WorkspaceViewCell pView, GUIWorkspaceInitializeState pInitializeState, GUIImportType pImportType)
        {
            if (pInitializeState == GUIWorkspaceInitializeState.NotInitialized)
            {
                pView.VaultImage.Hidden = true;
            }
            else
            {
                switch (pImportType)
                {
                    case GUIImportType.SynchronizedFolder:
                        pView.VaultImage.Image = Icons.Instance.Directory;
                        break;
                    case GUIImportType.WebDrive:
                        pView.VaultImage.Image = Icons.Instance.WebDrive;
                        break;
                    case GUIImportType.SynchronizedVault:
                        pView.VaultImage.Image = Icons.Instance.Vault;
                        break;
                    default:
                        pView.VaultImage.Hidden = true;
                        // Returns before the resize because no image was set.
                        return;
                }
                pView.VaultImage.Image.Size = new CoreGraphics.CGSize(20f, 20f);
            }
        }

        /// <summary>
        /// Starts by hiding every indicator, because cells are reused, and then shows at most one
        /// of spinner, progress bar or status image.
        /// </summary>
        private void SetStatusIcon(WorkspaceViewCell pView, GUIWorkspaceInitializeState pInitializeState, GUIImportType pImportType, GUISyncState pSyncState)
        {
            NSImageView syncStatusImage = pView.SyncStatusImage;
            NSImageView synclfcStatusSpinnerImg = pView.SynclfcStatusSpinnerImg;
            Progressbar progressbar = pView.Progressbar;
            Progressbar activitySpinner = pView.ActivitySpinner;
            activitySpinner.Hidden = true;
            syncStatusImage.Hidden = true;
            synclfcStatusSpinnerImg.Hidden = true;
            synclfcStatusSpinnerImg.Animates = false;
            progressbar.Hidden = true;
            // && binds tighter than ||, so this reads: in progress, or initialized and looking for
            // changes.
            if (pInitializeState == GUIWorkspaceInitializeState.InProgess || pInitializeState == GUIWorkspaceInitializeState.Initialized && pSyncState == GUISyncState.LookingForChanges)
            {
                // The spinner path turns layer backing on and starts spinning; the progress-bar
                // path below turns layer backing off.
                pView.WantsLayer = true;
                activitySpinner.Hidden = false;
                activitySpinner.StartSpinning();
                return;
            }
            if (pInitializeState == GUIWorkspaceInitializeState.Initialized && pSyncState == GUISyncState.Synchronizing)
            {
                pView.WantsLayer = false;
                progressbar.Hidden = false;
                return;
            }
            // Static icons appear only for non-WebDrive workspaces that are initialized or failed;
            // WebDrive and uninitialized ones get no status image.
            if (pImportType != GUIImportType.WebDrive && pInitializeState != GUIWorkspaceInitializeState.NotInitialized)
            {
                syncStatusImage.Hidden = false;
                if (pInitializeState == GUIWorkspaceInitializeState.Error)
                {
                    syncStatusImage.Image = Icons.Instance.icActionRequired;
                    return;
                }
                if (pInitializeState == GUIWorkspaceInitializeState.Initialized)
                {
                    // Several failure states share the action-required icon, while low disk space
                    // and user action required use the warning icon.
                    switch (pSyncState)
                    {
                        case GUISyncState.ActionRequired:
                        case GUISyncState.NoAccess:
                        case GUISyncState.QuotaExceeded:
                        case GUISyncState.NotPaid:
                        case GUISyncState.UnableToSync:
                            syncStatusImage.Image = Icons.Instance.icActionRequired;
                            return;
                        case GUISyncState.NoConnection:
                            syncStatusImage.Image = Icons.Instance.icNoConnection;
                            return;
                        case GUISyncState.UserDisconnected:
                            syncStatusImage.Image = Icons.Instance.icDisconnected;
                            return;
                        case GUISyncState.UpToDate:
                            syncStatusImage.Image = Icons.Instance.icInSync;
                            return;
                        case GUISyncState.NotInSync:
                            syncStatusImage.Image = Icons.Instance.icNotInSync;
                            return;
                        case GUISyncState.LowLocalDiskSpace:
                        case GUISyncState.UserActionRequired:
                            syncStatusImage.Image = Icons.Instance.warning;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the trial account, logged on or offline, with the fewest days left, and raises the
        /// purchase event for it. For example, accounts with 10 and 3 days pick the 3-day one.
        /// Nothing happens when no such account exists.
        /// </summary>
        [Action("trialClicked:")]
        void TrialClicked(NSObject sender)
        {
            var acc = _accounts.Where(a => a.LogonStatus == GUILogonState.Offline || a.LogonStatus == GUILogonState.LoggedOn).Where(a => a.TrialEnabled).OrderBy(a => a.DaysRemaining).FirstOrDefault();

            if (acc != null)
                vwmAccount_purchaseClicked(acc.Email);
        }

        #region - Outlets -
        /// <summary>
        /// The nib connects these outlets by name, and ReleaseDesignerOutlets releases them.
        /// </summary>
        [Outlet("workspaceTable")]
        public DashboardWorkspaceTable WorkspaceTable { get; set; }
        
        [Outlet("mainMenu")]
        public MainMenu MainMenu { get; set; }

        [Outlet("menu")]
        public override NSMenu Menu { get; set; }

        [Outlet("logo")]
        public NSImageView Logo { get; set; }
        
        [Outlet("bannerView")]
        public BRABERIABackgroundView BannerView { get; set; }
        
        [Outlet("bodyView")]
        public BRABERIABackgroundView BodyView { get; set; }

        [Outlet("trialButton")]
        public BRABERIALinkButton TrialButton { get; set; }

        [Outlet("trialView")]
        public BRABERIAHoverBackgroundView TrialView { get; set; }
        
        [Outlet("headerView")]
        public BRABERIABackgroundView HeaderView { get; set; }
        #endregion
        /// <summary>
        /// Disposes every outlet during Dispose, after the table handlers have been detached.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            this.SafeDispose(HeaderView, TrialView, TrialButton, BodyView);
            this.SafeDispose(BannerView, Logo, MainMenu, WorkspaceTable);
            this.SafeDispose(Menu);
        }
    }
}
