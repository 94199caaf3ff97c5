using System;
using System.Collections.ObjectModel;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Contains the ViewModel for the Workspaces displayed in the Dashboard.
    /// </summary>
    public class DashboardWorkspaceViewModel : ViewModel
    {
        string _strEmail;
        string _strLabel;
        string _name;
        GUISyncState _syncStatus;
        string _dummySyncStatus;
        string _datLastUpdateDStamp;
        byte _bytSyncProgress;
        GUIImportType _importType;
        GUIWorkspaceInitializeState _initializeStatus;
        string _strDriveLetter;
        TimeSpan _tspTimeLeft;
        bool _bInvitesAllowed;
        bool _bRenameAllowed;
        bool _bRemoveEnabled;
        bool _bEnableManageExternalClientAccess;
        bool _blnAllowImportAsWebDrive;
        bool _blnAllowImportAsSynchronizedFolder;
        bool _blnAllowImporting;
        string _strMainImportDescription;
        ObservableCollection<DashboardIgnoreFileViewModel> _arrDashboardIgnoreFileVMs;
        ObservableCollection<object> _arrIgnoreMenu;
        bool _bIsMouseOver;
        bool _blnHasSyncProblems;
        bool _quotaExceeded;
        bool _blnAllowSuspend;

        /// <summary>
        /// Creates a new instance of the <see cref="DashboardWorkspaceViewModel"/>.
        /// </summary>
        /// <param name="pEmail">The email address of the owner of the workspace.</param>        
        /// <param name="pLabel">The identifier of this Workspace.</param>
        /// <param name="name">The name of this Workspace.</param>
        /// <param name="pDriveLetter">The local drive letter where this Workspace is mounted.</param>
        /// <param name="pImportType">The entry point through which a Workspace has been imported. I.e., as a folder, drive or as a DirectServer link.</param>
        /// <param name="pSyncState">The current Workspace synchronization status.</param>
        /// <param name="pUpdateDStamp">The last update date of this Workspace in the client engine.</param>
        /// <param name="pSyncProgress">The synchronization progress of this Workspace.</param>
        /// <param name="pTimeLeft">An estimate of the time left until this Workspace is fully synchronized.</param>
        /// <param name="pInitalizeState">The current initialization state of this Workspace.</param>
        /// <param name="pInvitesAllowed">Whether the user can send invitations in this Workspace.</param>
        /// <param name="pEnableManageExternalClientAccess">Whether the user can share with external contacts in this Workspace.</param>
        /// <param name="pRenameAllowed">Whether the user can rename this Workspace.</param>
        /// <param name="pRemoveEnabled">Whether the user can remove this Workspace.</param>
        /// <param name="pHasSyncProblems">Whether there are sync problems with items in this Workspace.</param>
        public DashboardWorkspaceViewModel(string pEmail, string pLabel, string name, string pDriveLetter, GUIImportType pImportType, GUISyncState pSyncState,
                                           string pUpdateDStamp, byte pSyncProgress, TimeSpan pTimeLeft, GUIWorkspaceInitializeState pInitalizeState,
                                           bool pInvitesAllowed, bool pEnableManageExternalClientAccess, bool pRenameAllowed, bool pRemoveEnabled, bool pAllowSuspend,
                                           bool pHasSyncProblems, bool pAllowImporting, bool pAllowImportAsWebDrive)
        {            
            // The constructor writes fields directly, so no change notifications are raised while
            // the object is being built, except for SyncStatus and AllowSuspend, which go through
            // their setters.
            _strEmail = pEmail;
            _strLabel = pLabel;
            _name = name;
            // This goes through the setter, so a change notification is raised for SyncStatus
            // during construction.
            SyncStatus = pSyncState;
            _datLastUpdateDStamp = pUpdateDStamp;
            _importType = pImportType;
            _bytSyncProgress = pSyncProgress;
            _initializeStatus = pInitalizeState;
            // The drive letter is stored as passed here, whereas the DriveLetter setter wraps it
            // in parentheses, so the two paths give different formats.
            _strDriveLetter = pDriveLetter;
            _tspTimeLeft = pTimeLeft;
            _bInvitesAllowed = pInvitesAllowed;
            _bRenameAllowed = pRenameAllowed;
            _bRemoveEnabled = pRemoveEnabled;
            _blnHasSyncProblems = pHasSyncProblems;
            _bEnableManageExternalClientAccess = pEnableManageExternalClientAccess;
            // Both collections must exist before UpdateIgnoreMenu runs, or it would dereference a
            // null collection.
            _arrDashboardIgnoreFileVMs = new ObservableCollection<DashboardIgnoreFileViewModel>();
            _arrIgnoreMenu = new ObservableCollection<object>();
            // This builds the initial menu, which holds only the manage-ignores header because no
            // ignore patterns have been added yet.
            UpdateIgnoreMenu();
            AllowSuspend = pAllowSuspend;
            _blnAllowImportAsWebDrive = pAllowImportAsWebDrive;
            _blnAllowImporting = pAllowImporting;
        }

        /// <summary>
        /// Adds an Ignore to the corresponding Workspace.
        /// </summary>
        /// <param name="pIgnore">The Ignore pattern to add.</param>
        /// <param name="pActive">Whether the Ignore pattern is marked as active.</param>
        public void AddIgnoreFile(string pIgnore, bool pActive)
        {
            // The new entry carries the current Label and Name, so it keeps those values even if
            // the workspace is renamed later.
            _arrDashboardIgnoreFileVMs.Add(new DashboardIgnoreFileViewModel(pIgnore, pActive, Label, Name));
            // MenuIgnores mirrors Ignores, so the menu is rebuilt after every change to the list.
            UpdateIgnoreMenu();
        }

        /// <summary>
        /// Removes an Ignore from the corresponding Workspace.
        /// </summary>
        /// <param name="pIgnore">The Ignore pattern to remove.</param>
        public void RemoveIgnoreFile(string pIgnore)
        {
            // Only the last entry matching the pattern is removed, because the loop runs backwards
            // and stops at the first hit. Any other duplicates stay in the list.
            for (int a = _arrDashboardIgnoreFileVMs.Count - 1; a >= 0; a--)
            {
                if (_arrDashboardIgnoreFileVMs[a].Ignore == pIgnore)
                {
                    _arrDashboardIgnoreFileVMs.RemoveAt(a);
                    break;
                }
            }
            // The menu is rebuilt even when nothing matched, so calling this with an unknown
            // pattern is harmless.
            UpdateIgnoreMenu();
        }

        /// <summary>
        /// Sets whether an Ignore pattern belonging to the corresponding Workspace is marked as active.
        /// </summary>
        /// <param name="pIgnore">The Ignore pattern.</param>
        /// <param name="pActive">Whether the Ignore pattern is active or not.</param>
        public void SetIgnoreActiveStatus(string pIgnore, bool pActive)
        {
            // Only the first matching entry is updated. The menu is not rebuilt, because it holds
            // the same view model instances, so a change to Active reaches the view through those
            // items.
            int intDashboardIgnoreFilesCount = _arrDashboardIgnoreFileVMs.Count;
            for (int a = 0; a < intDashboardIgnoreFilesCount; a++)
            {
                if (_arrDashboardIgnoreFileVMs[a].Ignore == pIgnore)
                {
                    _arrDashboardIgnoreFileVMs[a].Active = pActive;
                    break;
                }
            }
        }

        /// <summary>
        /// Updates the menu with the ignore files.
        /// </summary>
        private void UpdateIgnoreMenu()
        {
            // The menu is always rebuilt from scratch in a fixed order: the manage-ignores header,
            // then a separator only if there are patterns, then one item per pattern.
            _arrIgnoreMenu.Clear();
            // The header item takes its name from Name, so when Name changes later the header item
            // keeps the old name until the menu is rebuilt.
            IgnoreMenuItem objIgnoreMenuItem = new IgnoreMenuItem(LocalizedStrings.Dashboard_mniContextManageIgnores, _strLabel, Name);
            _arrIgnoreMenu.Add(objIgnoreMenuItem);

            int intDashboardIgnoreFilesCount = _arrDashboardIgnoreFileVMs.Count;
            // With no patterns, the menu holds just the header item and no dangling separator.
            if (intDashboardIgnoreFilesCount != 0)
            {
                // This creates a WPF control in the view model. The menu collection is therefore
                // of type object, so it can hold view models, IgnoreMenuItem and Separator
                // together.
                _arrIgnoreMenu.Add(new System.Windows.Controls.Separator());
            }

            for (int a = 0; a < intDashboardIgnoreFilesCount; a++)
            {
                _arrIgnoreMenu.Add(_arrDashboardIgnoreFileVMs[a]);
            }
        }

        /// <summary>
        /// Gets or sets the email address of the user who owns the workspace.
        /// </summary>
        /// <returns>Returns the email address of the user who owns the workspace.</returns>
        public string OwnerEmail
        {
            get
            {
                return _strEmail;
            }
            set
            {
                if (_strEmail != value)
                {
                    _strEmail = value;
                    onPropertyChanged("OwnerEmail");
                }
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the workspace.
        /// </summary>
        /// <returns>Returns the identifier of the workspace</returns>
        public string Label
        {
            get
            {
                return _strLabel;
            }
            set
            {
                if (_strLabel != value)
                {
                    _strLabel = value;
                    onPropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the workspace.
        /// </summary>
        /// <returns>Returns the name of the workspace</returns>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    onPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the synchronization status of the workspace.
        /// </summary>
        /// <returns>Returns the synchronization status of the workspace.</returns>
        public GUISyncState SyncStatus
        {
            get
            {
                return _syncStatus;
            }
            set
            {
                if (_syncStatus != value)
                {
                    _syncStatus = value;
                    onPropertyChanged("SyncStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the last update date of the workspace.
        /// </summary>
        /// <returns>Returns the last update date of the workspace.</returns>
        public string LastUpdateDStamp
        {
            get
            {
                return _datLastUpdateDStamp;
            }
            set
            {
                if (_datLastUpdateDStamp != value)
                {
                    _datLastUpdateDStamp = value;
                    onPropertyChanged("LastUpdateDStamp");
                }
            }
        }

        /// <summary>
        /// Gets or sets the synchronization progress of the Workspace.
        /// </summary>
        /// <returns>Returns the synchronization progress of the Workspace.</returns>
        public byte SyncProgress
        {
            get
            {
                return _bytSyncProgress;
            }
            set
            {
                if (_bytSyncProgress != value)
                {
                    _bytSyncProgress = value;
                    onPropertyChanged("SyncProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the Workspace. Whether it is a drive, a folder or a DirectServer connection.
        /// </summary>
        /// <returns>Returns whether it is a drive, a folder or a DirectServer connection.</returns>
        public GUIImportType ImportType
        {
            get
            {
                return _importType;
            }
            set
            {
                if (_importType != value)
                {
                    _importType = value;
                    onPropertyChanged("ImportType");
                    // DirectServerLink is derived from the import type, so a change to the import
                    // type must raise its notification as well.
                    onPropertyChanged("DirectServerLink");
                }
            }
        }

        /// <summary>
        /// Gets or sets the initialization status of the Workspace.
        /// </summary>
        /// <returns>Returns the initialization status of the Workspace.</returns>
        public GUIWorkspaceInitializeState InitializeStatus
        {
            get
            {
                return _initializeStatus;
            }
            set
            {
                if (_initializeStatus != value)
                {
                    _initializeStatus = value;
                    onPropertyChanged("InitializeStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the driver letter ico which the Workspace is mounted.
        /// </summary>
        /// <returns>Returns the driver letter ico which the Workspace is mounted.</returns>
        public string DriveLetter
        {
            get
            {
                return _strDriveLetter;
            }
            set
            {
                if (_strDriveLetter != value)
                {
                    // The stored value gets parentheses added, for example "E" becomes "(E)". The
                    // next comparison is then made against the wrapped value, so setting "E" again
                    // still counts as a change and raises a notification.
                    _strDriveLetter = "(" + value + ")";
                    onPropertyChanged("DriveLetter");
                }
            }
        }

        /// <summary>
        /// Gets the time that will remain until the Workspace is fully synchronized.
        /// </summary>
        /// <returns>Returns the time that will remain until the Workspace is fully synchronized.</returns>
        public string TimeLeft
        {
            get
            {
                // The "g" format gives the short general form. For example, 1 hour 5 minutes 3
                // seconds is shown as "1:05:03".
                return _tspTimeLeft.ToString("g");
            }
        }

        /// <summary>
        /// Gets the time that will remain until the Workspace is fully synchronized.
        /// </summary>
        /// <returns>Returns the time that will remain until the Workspace is fully synchronized.</returns>
        public string IsSyncingStatusTooltip
        {
            get 
            {
                // The tooltip puts the localized syncing label on the first line and the readable
                // time left on the second.
                return LocalizedStrings.Syncing + Environment.NewLine + _tspTimeLeft.GetReadableTimespan();
            }
        }

        
        /// <summary>
        /// Sets the time that will remain until the Workspace is fully synchronized.
        /// </summary>
        /// <returns>Returns the time that will remain until the Workspace is fully synchronized.</returns>
        public TimeSpan ETA
        {
            set
            {
                // ETA is write-only. It is the only way to update the remaining time, and it
                // notifies all three properties that are derived from that time.
                if (_tspTimeLeft != value)
                {
                    _tspTimeLeft = value;
                    onPropertyChanged("TimeLeft");
                    onPropertyChanged("TimeLeftTooltip");
                    onPropertyChanged("IsSyncingStatusTooltip");
                }
            }
        }


        /// <summary>
        /// Gets the time that will remain until the Workspace is fully synchronized.
        /// </summary>
        /// <returns>Returns the time that will remain until the Workspace is fully synchronized.</returns>
        public string TimeLeftTooltip
        {
            get
            {
                return _tspTimeLeft.GetReadableTimespan();
            }
        }
        
        /// <summary>
        /// Sets whether the mouse is over the Workspace item.
        /// </summary>
        /// <returns>Returns whether the mouse is over the Workspace item</returns>
        public bool IsMouseOver
        {
            get
            {
                return _bIsMouseOver;
            }
            set
            {
                if (value != _bIsMouseOver)
                {
                    _bIsMouseOver = value;
                    onPropertyChanged("IsMouseOver");
                }
            }
        }

        /// <summary>
        /// Gets whether the Workspace has some synchronization problems.
        /// </summary>
        /// <returns>Returns whether the Workspace has some synchronization problems.</returns>
        public bool HasSyncProblems
        {
            get
            {
                return _blnHasSyncProblems;
            }

            set
            {
                if (value != _blnHasSyncProblems)
                {
                    _blnHasSyncProblems = value;
                    onPropertyChanged("HasSyncProblems");
                }
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows sending invitations.
        /// </summary>
        /// <returns>Returns whether the Workspace allows sending invitations.</returns>
        public bool InvitesAllowed
        {
            get
            {
                return _bInvitesAllowed;
            }
            set
            {
                if (value != _bInvitesAllowed)
                {
                    _bInvitesAllowed = value;
                    onPropertyChanged("InvitesAllowed");
                }
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being suspended.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being suspended.</returns>
        public bool AllowSuspend
        {
            get
            {
                return _blnAllowSuspend;
            }
            set
            {
                if (value != _blnAllowSuspend)
                {
                    _blnAllowSuspend = value;
                    onPropertyChanged("AllowSuspend");
                }
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being renamed.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being renamed.</returns>
        public bool RenameAllowed
        {
            get
            {
                return _bRenameAllowed;
            }
            set
            {
                if (value != _bRenameAllowed)
                {
                    _bRenameAllowed = value;
                    onPropertyChanged("RenameAllowed");
                }
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being removed.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being removed.</returns>
        public bool RemoveEnabled
        {
            get
            {
                return _bRemoveEnabled;
            }
            set
            {
                if (value != _bRemoveEnabled)
                {
                    _bRemoveEnabled = value;
                    onPropertyChanged("RemoveEnabled");
                }
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being imported as a Webdrive.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being imported as a Webdrive.</returns>
        public bool AllowImportAsWebDrive
        {
            get
            {
                return _blnAllowImportAsWebDrive;
            }
            set
            {
                // Unlike most setters here, this one notifies on every assignment, even when the
                // value is unchanged.
                _blnAllowImportAsWebDrive = value;
                onPropertyChanged("AllowImportAsWebDrive");
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being imported as a synchronized folder.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being imported as a synchronized folder.</returns>
        public bool AllowImportAsSynchronizedFolder
        {
            get
            {
                return _blnAllowImportAsSynchronizedFolder;
            }
            set
            {
                _blnAllowImportAsSynchronizedFolder = value;
                onPropertyChanged("AllowImportAsSynchronizedFolder");
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows being imported.
        /// </summary>
        /// <returns>Returns whether the Workspace allows being imported.</returns>
        public bool AllowImporting
        {
            get
            {
                return _blnAllowImporting;
            }
            set
            {
                _blnAllowImporting = value;
                onPropertyChanged("AllowImporting");
            }
        }

        /// <summary>
        /// Sets whether the Workspace allows sharing with external contacts.
        /// </summary>
        /// <returns>Returns whether the Workspace allows sharing with external contacts.</returns>
        public bool EnableManageExternalClientAccess
        {
            get
            {
                return _bEnableManageExternalClientAccess;
            }
            set
            {
                if (value != _bEnableManageExternalClientAccess)
                {
                    _bEnableManageExternalClientAccess = value;
                    onPropertyChanged("EnableManageExternalClientAccess");
                }
            }
        }

        /// <summary>
        /// Sets the import description tooltip.
        /// </summary>
        /// <returns>Returns the import description tooltip.</returns>
        public string MainImportDescription
        {
            get
            {
                return _strMainImportDescription;
            }
            set
            {
                if (_strMainImportDescription != value)
                {
                    _strMainImportDescription = value;
                    onPropertyChanged("MainImportDescription");
                }
            }
        }

        /// <summary>
        /// Gets whether the Workspace is mounted as a DirectServer connection.
        /// </summary>
        /// <returns>Returns whether the Workspace is mounted as a DirectServer connection.</returns>
        public bool DirectServerLink
        {
            get
            {
                // This is true only for the Link import type.
                return _importType == GUIImportType.Link ? true : false;
            }
        }

        /// <summary>
        /// Gets the collection of DashboardIngoreFileViewModels associated with the workspace.
        /// </summary>
        public ObservableCollection<DashboardIgnoreFileViewModel> Ignores
        {
            get
            {
                return _arrDashboardIgnoreFileVMs;
            }
        }

        /// <summary>
        /// Gets the items of the ignore menu of the workspace.
        /// </summary>
        public ObservableCollection<object> MenuIgnores
        {
            get
            {
                return _arrIgnoreMenu;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the quota limit has been exceeded for the workspace.
        /// </summary>
        public bool QuotaExceeded
        {
            get
            {
                return _quotaExceeded;
            }
            set
            {
                // Setting the same value returns early, so no redundant notification is raised.
                if (_quotaExceeded == value)
                {
                    return;
                }

                _quotaExceeded = value;
                onPropertyChanged("QuotaExceeded");
            }
        }
    }

    /// <summary>
    /// Contains the header and workspace label of a working directory ignore pattern.
    /// </summary>
    public class IgnoreMenuItem
    {
        string _strHeader;
        string _strWorkspaceLabel;
        
        /// <summary>
        /// Creates a new instance of the <see cref="IgnoreMenuItem"/>.
        /// </summary>
        public IgnoreMenuItem()
        {
            _strHeader = string.Empty;
            _strWorkspaceLabel = string.Empty;
            VaultName = string.Empty;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="IgnoreMenuItem"/>.
        /// </summary>
        /// <param name="pHeader">The header of the menu item.</param>
        /// <param name="pLabel">The workspace identifier.</param>
        /// <param name="vaultName">The workspace name.</param>
        public IgnoreMenuItem(string pHeader, string pLabel, string vaultName)
        {
            _strHeader = pHeader;
            _strWorkspaceLabel = pLabel;
            VaultName = vaultName;
        }

        /// <summary>
        /// Gets or sets the header of the IgnoreMenuItem.
        /// </summary>
        public string Header
        {
            get
            {
                return _strHeader;
            }
            set
            {
                _strHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets the workspace identifier of the working directory ignores pattern.
        /// </summary>
        public string WorkspaceLabel
        {
            get
            {
                return _strWorkspaceLabel;
            }
            set
            {
                _strWorkspaceLabel = value;
            }
        }

        /// <summary>
        /// This holds the workspace Name alongside the Label.
        /// </summary>
        public string VaultName
        {
            get;
            set;
        }
    }
}
