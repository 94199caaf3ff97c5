namespace BelnoZo.Presentation.Interfaces
{
    // misc types

    public enum GUISyncState : byte {ActionRequired, NoConnection, NoAccess, QuotaExceeded, UserDisconnected, Syncing, InSync, NotInSync, NotPaid, LookingForChanges, LowLocalDiskSpace, UnableToSync, UserActionRequired }
    /// <summary>
    /// Import modes for a workspace.
    /// </summary>
    public enum GUIImportType : int {SynchronizedVault, WebDrive, Directory }
    public enum GUIWorkspaceInitializeState : byte {Closed, Opening, Open, OpenFailed }
    /// <summary>
    /// Logon progress of an account.
    /// </summary>
    public enum GUILogonState : byte { LoggedOff, LoggingOn, LoggedOn }
    /// <summary>
    /// Kind of status message: busy, error, info, or none to hide it.
    /// </summary>
    public enum GUIKnightRiderType : byte { Busy, Error, Info, None }
    /// <summary>
    /// Busy while validating; None when nothing has been checked.
    /// </summary>
    public enum GUIValidationStatus : byte { Busy, Error, None, Valid }
    /// <summary>
    /// Stored as a byte, so at most 256 codes fit; entries are grouped by prefix.
    /// </summary>
    public enum GUIMessageCode : byte
    {
        /// <summary>
        /// IN_ codes are progress and info messages.
        /// </summary>
        IN_AccessSettings,
        IN_ActivateSuspendedWorkspaces,
        IN_ActivateWorkspacesNoAvailable,
        IN_ActivateWorkspacesAlreadyImported,
        IN_ActivatingWorkspaces,
        IN_AccountFound,
        IN_AddNewAccountAndWorkspace,
        IN_CheckAclActivationAllowed,
        IN_CheckingForUpdates,
        IN_ComputerDescription,
        IN_ConfirmationMailSend,
        IN_CreateNewWorkspace,
        IN_CreatingWidget,
        IN_DownloadingUpdate,
        IN_FileHistory,
        IN_SendingGetLink,
        IN_ImportingExistingAccount,
        IN_ImportingWorkspaces,
        IN_InvalidSearchString,
        IN_InvitationEmailSend,
        IN_InvitingGuest,
        IN_LoggingOn,
        IN_LookingForExistingAccount,
        IN_NoDriveLettersAvailable,
        IN_NoEmailSupplied,
        IN_NoUpdatesAvailable,
        IN_ProxyLoggingOn,
        IN_RemoveAccount,
        IN_RemoveGuestAccess,
        IN_RemoveWorkspace,
        IN_SuspendWorkspace,
        IN_ResendingConfirmationMail,
        IN_ResendingInvitationEmail,
        IN_Searching,
        IN_SearchStringTooShort,
        IN_SendingPrideRia,
        IN_SendingFolderLink,
        IN_SendingMarketingQuestions,
        IN_SolvingSyncIssues,
        IN_UpdateWorkspaceProperties,
        IN_UpgradingWorkspace,
        IN_LockItem,
        IN_UnlockItem,

        /// <summary>
        /// None is the no-message value.
        /// </summary>
        None,

        /// <summary>
        /// Notifier_ codes are tray notification texts.
        /// </summary>
        Notifier_ActionRequiredText,
        Notifier_UserActionRequiredText,
        Notifier_VirusDetectedText,
        Notifier_DeletedWorkspace,
        Notifier_DiskQuotaExeeded,
        Notifier_ErrorCreatingDirectoryText,
        Notifier_InvalidCredentialsText,
        Notifier_LocalDiskSpaceWarningText,
        Notifier_LocalFileNameTooLong,
        Notifier_MountFailed,
        Notifier_NewWorkspace,
        Notifier_RemoteFileNameTooLongText,
        Notifier_Title,
        Notifier_DuplicateFileNames,
        Notifier_ActivateMessageQueueText,

        /// <summary>
        /// VE_ codes are validation errors.
        /// </summary>
        VE_InvalidWorkspaceLabel,
        VE_InvalidExpiryDays,
        VE_InvalidNumberOfDownloads,
        VE_FirstLastNameRequired,
        VE_NoEmailAddressSelected,
        VE_UserAlreadyAccess,
        VE_UsersAlreadyAccess,
        VE_UnicodeVaultName,

        /// <summary>
        /// SetHostname_ codes belong to the host name screen.
        /// </summary>
        SetHostname_InvalidHostname, 
        SetHostname_ConnectingToServer
    }

    // Settings types
    public enum GUILanguage
    {
        /// <summary>
        /// Language names pair language and region.
        /// </summary>
        deDE,
        enUS,
        esES,
        esMX,
        frFR,
        itIT,
        nlBE,
        nbNO,
        plPL,
        ptBR,
        svSE,
        jaJP,
        arEG
    }
    /// <summary>
    /// Manual is the only setting that uses address and port.
    /// </summary>
    public enum GUIProxySetting
    {
        NoProxy,
        AutoDetect,
        Manual
    }
    public enum GUIProxyType
    {
        HTTP,
        SOCKS4,
        SOCKS5
    }

    // Dashboard types

    public enum GUIDriveType
    {
        Cache,
        NonCache
    }

    /// <summary>
    /// Account state that drives the add account wizard step.
    /// </summary>
    public enum GUIAccountStatus : byte
    {
        Unknown,
        New,
        Existing,
        Pending,
        ConfirmationExpired,
        Invited
    }

    public enum GUIAccessRights : byte
    {
        ReadOnly,
        ReadAndWrite,
    }

    public enum GUISubscriberStatus
    {
        Pending,
        Guest,
        Owner,
        Admin
    }

    /// <summary>
    /// Tray icon states; NoLoggedOnAccounts has no sync state counterpart.
    /// </summary>
    public enum GUIStatusIconState
    {
        ActionRequired,
        LowLocalDiskSpace,
        NoConnection,
        NoAccess,
        UserDisconnected,
        Syncing,
        InSync,
        NoLoggedOnAccounts,
        NotInSync,
        NotPaid,
        UnableToSync,
        UserActionRequired
    }

    public enum GUIFileEvent { ChangedFile, ChangedDirectory, Deleted, NewFile, Props, Unknown };
    // Sync Problem types

    public enum GUISyncProblemType { CaseSensitivity, Conflict, InvalidCharacters, LocalPermissionDenied, RemotePermissionDenied, PathTooLong, Unknown, Locked, QuotaExceeded }
    /// <summary>
    /// Ways a sync problem can be solved.
    /// </summary>
    public enum GUISyncProblemSolutionType { DeleteLocal, DeleteRemote, OverwriteLocal, OverwriteRemote, Rename, RenameLocal, Skip, TempIgnore, DeleteLocalIndexError, ResolveIndexError, IgnorIndexError }

    /// <summary>
    /// Why a form closed, passed through closedWithReason.
    /// </summary>
    public enum CloseReason
    {
        None,
        WindowsShutDown,
        MdiFormClosing,
        UserClosing,
        TaskManagerClosing,
        FormOwnerClosing,
        ApplicationExitCall
    }

    /// <summary>
    /// Each true field locks the matching setting in the settings form.
    /// </summary>
    public struct DashboardFixedSettings
    {
        public bool LanguageFixed;
        public bool AutoSolveConflict;
        public bool ImportAsWebDrive;
        public bool AllowfolderSync;
        public bool MountForAllUsers;
    }
}
