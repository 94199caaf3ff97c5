/*
 * Shared value types for the view contracts: enums for sync, import, logon, validation, message,
 * language, proxy, drive, account, access, subscriber, status-icon, file-event and sync-problem
 * states, a CloseReason enum and the DashboardFixedSettings struct. Each enum numbers its members
 * from 0 in declaration order, apart from a few aliases that reuse an earlier value, so inserting
 * or reordering members changes every stored or cast number after that point. Names differing only
 * in case or spelling, such as Valid, VALID and valid, are separate values, and a zeroed field
 * holds the first member, which is often not a None member.
 */
namespace BelnoZo.Presentation.Interfaces
{
    // misc types

    public enum GUISyncState : byte {ActionRequired, NoConnection, NoAccess, QuotaExceeded, UserDisconnected, Syncing, InSync, NotInSync, NotPaid, LookingForChanges, LowLocalDiskSpace, UnableToSync, UserActionRequired, Connected, Connecting, Disconnected, Disconnecting, Error, EstablishingConnection, IndexingComplete, LocalDiskQuotaExceeded, None, NotSynced, RemoteDiskQuotaExceeded, ShuttingDown, StartingUp, Suspended, Synchronizing, UpToDate }
    /// <summary>
    /// Declared int explicitly, the same as the default backing type; SyncedFolder (4) and
    /// SynchronizedFolder (6), like SyncedVault (5) and SynchronizedVault (0), are different
    /// values.
    /// </summary>
    public enum GUIImportType : int {SynchronizedVault, WebDrive, Directory, Link, SyncedFolder, SyncedVault, SynchronizedFolder, UNCShare, Vault }
    /// <summary>
    /// Byte-backed; a zeroed value reads Closed, and OpenFailed (3), ImportFailed (6) and
    /// InitializationFailed are separate members.
    /// </summary>
    public enum GUIWorkspaceInitializeState : byte {Closed, Opening, Open, OpenFailed, Error, Import, ImportFailed, InProgess, InitializationFailed, Initialized, Locked, NotInitialized, StoppedImporting }
    /// <summary>
    /// A zeroed state reads LoggedOff (0), not NotLoggedOn (6); LoggedOn is 2.
    /// </summary>
    public enum GUILogonState : byte { LoggedOff, LoggingOn, LoggedOn, CredentialError, MainOffline, Missing, NotLoggedOn, Offline, Processing }
    /// <summary>
    /// Error (1) and ERROR (11) differ, as do None (3), NONE (19) and none (47); a zeroed value
    /// reads Busy.
    /// </summary>
    public enum GUIKnightRiderType : byte { Busy, Error, Info, None, Active, BACKWARD, BLOCKING, Centre, CommandError, CommandIndicateActivityWithAbort, Down, ERROR, FORWARD, Green, KnightRider, Load, Loader, Loading, Loop, NONE, NORMAL, NoKnightRider, Normal, Off, On, OneWay, Processing, Red, Rhyme, Round, SIMPLE, STOP, Secure, Show, Spinner, Star, Start, Static, Stop, Success, Unmount, Up, Warning, active, inactive, knightRiderTypeNegative, knightRiderTypePositive, none }
    /// <summary>
    /// Valid (3), VALID (29) and valid (34) are distinct, so a check against one misses the others;
    /// the zero value is Busy.
    /// </summary>
    public enum GUIValidationStatus : byte { Busy, Error, None, Valid, BUSY, Checking, Complete, EMPTY, FAIL, Fail, GOOD, INVALID, Idle, Indeterminate, Invalid, Loading, NONE, Neutral, New, NoneEntered, NotChecking, NotValid, PROCESSING, SUCCES, Success, TOO_SHORT, Undefined, Unknown, Unkown, VALID, Validating, Waiting, invalid, neutral, valid, working }
    /// <summary>
    /// Byte-backed, so the list must stay within 256 members; values follow declaration order, so
    /// inserting a member renumbers every later one.
    /// </summary>
    public enum GUIMessageCode : byte
    {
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
        /// None sits at 43, after the 43 IN_ members, so a zeroed code reads IN_AccessSettings
        /// rather than None.
        /// </summary>
        None,

        /// <summary>
        /// Notifier_ members run from 44 to 58, VE_ from 59 to 66, and the two SetHostname_ codes
        /// take 67 and 68.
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

        VE_InvalidWorkspaceLabel,
        VE_InvalidExpiryDays,
        VE_InvalidNumberOfDownloads,
        VE_FirstLastNameRequired,
        VE_NoEmailAddressSelected,
        VE_UserAlreadyAccess,
        VE_UsersAlreadyAccess,
        VE_UnicodeVaultName,

        SetHostname_InvalidHostname, 
        SetHostname_ConnectingToServer,
        // Names the callers (015, 068) use.
        ACCOUNT_ADDED, ACTION_REQUIRED, ACTIVATE_DEVICE, APP_MAX_FILESERVERS_AVAILABLE,
        AVAILABLE__OPERATION_DUE, AddExistingAccountAddingAccount, AddExistingAccountGettingFileServersList,
        AddingExistingAccountSuccessful, AddingExistingAccountWait, AlreadyImported, CHECKING_INPUT,
        COMMON_PLEASEWAIT, CREATE_WORKSPACE_PROGRESS, Checking, CheckingConnection, CheckingForUpdates,
        ConfirmationEmailSent, Connecting, DUPLICATE_FILENAMES, DownloadingAutoUpdate, EM_ADDING_ACCOUNT,
        EM_LOGGING_ON, ERROR_CREATING_DIRECTORY, Error, ErrorWindowTitle,
        FORM_ACTIVATEWORKSPACES_NO_UNUSED_DRIVE_LETTERS,
        FORM_ACTIVATEWORKSPACES_NO_WORKSPACES_COMPATIBLE_TO_LOGGEDON_ACCOUNTS,
        FORM_ACTIVEDIRECTORYADDRESSBOOK_INVALIDSEARCHPATTERN, FORM_ACTIVEDIRECTORYADDRESSBOOK_PLEASEWAIT,
        FORM_ACTIVEDIRECTORYADDRESSBOOK_SEARCHFAILED, FORM_ACTIVEDIRECTORYADDRESSBOOK_STARTUP_PLEASEWAIT,
        FORM_ACTIVEDIRECTORYADDRESSBOOK_TOOSHORT, GETTING_ADDRESSBOOK_ENTRIES, GET_LINK,
        GuestInvitationNoGuestsSelected, INVALID_CREDENTIALS, INVALID_EMAILS_ERROR, INVALID_EMAIL_ERROR,
        INVALID_RECIPIENT_EMAIL, ImportingAccountsAndWorkspaces, JITCredentials, LOADING, LOCAL_DISK_FULL,
        LOCAL_FILENAME_TOO_LONG, LoadingEditYourContacts, LocalPath, LogginOn, LogonCreatingAccount,
        LogonInvalidCredentials, LogonInvalidEmail, LogonPleaseWait,
        MKAdvancedOptions_LockManager_CreatingLock, MailResendSuccessful, NDK_MSG_ACTIVATE_MESSAGE_QUEUE,
        NDK_MSG_ERROR, NDK_SYNC_ERROR_WINDOW_NOTIFICATION, NDK_SYNC_NOTIFICATION_DETECT_VIRUS,
        NEW_SERVER_WORKSPACE, NOTIFICATION_TITLE_MESSAGE, NO_DRIVE_LETTERS_AVAILABLE_FOR_MAPPING,
        NO_USERMAIL_ENTERED, NoDriveAvailable, NoEmailAddressForUserFound, No_Email, PLEASE_WAIT,
        PendingInvitationNoGuestsSelected, PleaseWait, PleaseWaitCreatingVirtualDrive,
        PleaseWaitCreatingWorkspaceAndVirtualDrive, PleaseWaitSavingSettings, PrideRiaDownloadsValidate,
        PrideRiaExpiryDaysValidate, Prideria_ErrorNonIntegerField1, Prideria_ErrorNonIntegerField2,
        QUOTA_EXCEEDED, REACTIVATE_DEVICE, REMOTE_FILENAME_TOO_LONG, RemoveGuestSending, RemovingAccount,
        RemovingServerMount, ResendConfirmationMailResponded, ResendConfirmationMailText,
        ResendInvitationSuccessful, ResendingConfirmationEmail, ResendingConfirmationMailInProgress,
        ResendingInviteInProgress, STATUS_IMPORT, Sending, SendingEnrollmentMessage, Sending_PrideRia,
        SuspendingWorkspace, SyncProblemHandlerInProgess, TheftGuardSettingsValidation,
        UPGRADE_WORKSPACE_PROGRESS, Unlocking, UpdateNotFound, UserSearchFailed,
        ValidatedPathForThisWorkspaceCanOnlyBeDeterminedAfterValidationOfPassword, WAITING, WORKING,
        WORKSPACE_DELETED, WORKSPACE_LABEL_CONTAINS_UNVALID_CHARACTERS, WORKSPACE_MOUNT_FAILED,
        WSC_RemoteDelete_LocalChange, WSC_RenameDelete_RenameUpdateDelete_LocalChange, Wait,
        accountAddingAccountCreating, myAccountFirstOrLastNameWrong, pleaseWaitConnectingToIDP,
        resendConfirmationMailRequestSent, resendConfirmationMailResponseOK,
    }

    // Settings types
    public enum GUILanguage
    {
        /// <summary>
        /// deDE is 0 and therefore the default; arEG is 12 and ENUK 13.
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
        arEG,
        // Names the callers (068) use.
        ENUK,
    }
    /// <summary>
    /// NoProxy is 0 and the default; UseIEProxySettings is 3 and ValidProxyDefinition 4.
    /// </summary>
    public enum GUIProxySetting
    {
        NoProxy,
        AutoDetect,
        Manual,
        // Names the callers (068) use.
        UseIEProxySettings, ValidProxyDefinition,
    }
    /// <summary>
    /// SOCKS5 (2) and Socks5 (3) are different values, so a switch on one does not match the other.
    /// </summary>
    public enum GUIProxyType
    {
        HTTP,
        SOCKS4,
        SOCKS5,
        // Names the callers (015) use.
        Socks5,
    }

    // Dashboard types

    public enum GUIDriveType
    {
        /// <summary>
        /// Cache is 0 and NonCache 1; NoCache and winfsp_non_cache alias 1, so comparisons treat
        /// all three as one value and Enum.ToString on 1 may return any of those names.
        /// </summary>
        Cache,
        NonCache,
        // Names the callers (097) use for the non-cache type.
        NoCache = NonCache, winfsp_non_cache = NonCache,
    }

    /// <summary>
    /// Byte-backed; Unknown and its alias undefined are 0, while None is 19, Create 13 and create
    /// 24, Existing 2 and existing 26.
    /// </summary>
    public enum GUIAccountStatus : byte
    {
        Unknown,
        New,
        Existing,
        Pending,
        ConfirmationExpired,
        Invited,
        // Names the callers (015, 068, 097) use.
        AVAILABLE, AccountExists, AccountInvited, AccountNew, AccountPending, AccountUnconfirmed,
        AddBlockedUntilRePair, Create, Default, DeviceSwitchReceiveSuccess, Exists, LdapCreate, NewDevice,
        None, NotActivated, NotSet, WaitingForActivation, confirmation_expired, create, create_invited,
        existing, existing_logged_off, undefined = Unknown, // undefined: the default a form opened without data has
    }

    /// <summary>
    /// ReadOnly is 0, so a zeroed value means read-only.
    /// </summary>
    public enum GUIAccessRights : byte
    {
        ReadOnly,
        ReadAndWrite,
    }

    /// <summary>
    /// Pending (0), Guest (1) and Owner (2) differ from PENDING (6), GUEST (4) and OWNER (5).
    /// </summary>
    public enum GUISubscriberStatus
    {
        Pending,
        Guest,
        Owner,
        Admin,
        // Names the callers (068) use.
        GUEST, OWNER, PENDING,
    }

    /// <summary>
    /// Shares names with GUISyncState but not numbers: NoConnection is 2 here and 1 there,
    /// LowLocalDiskSpace 1 here and 10 there, so converting between them needs the name, not a
    /// numeric cast.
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
        UserActionRequired,
        // Names the callers (015, 068) use.
        Busy, Conflict, DefaultState, FilesOlderThanRestoration, FilterChainProblem, Initializing,
        LocalRestorePointNeeded, OutOfQuota, Problem, ReadyForSync, Refreshing, Warning,
    }

    /// <summary>
    /// Deleted (2) and Delete (6) differ, as do Unknown (5) and Undefined (11).
    /// </summary>
    public enum GUIFileEvent { ChangedFile, ChangedDirectory, Deleted, NewFile, Props, Unknown, Delete, FileChanged, FolderChanged, Move, Rights, Undefined };
    // Sync Problem types

    public enum GUISyncProblemType { CaseSensitivity, Conflict, InvalidCharacters, LocalPermissionDenied, RemotePermissionDenied, PathTooLong, Unknown, Locked, QuotaExceeded, DuplicateNames, DuplicatedName, INVALID_EVENT, MergeMoveConflict, SyncConflict, TooManyCharacters, Undefined }
    /// <summary>
    /// OverwriteLocalWithRemote, OverwriteRemoteWithLocal and RenameRemote alias OverwriteLocal
    /// (2), OverwriteRemote (3) and Rename (4); GUISyncProblemType above has no aliases, so
    /// DuplicateNames (9) and DuplicatedName (10) stay separate.
    /// </summary>
    public enum GUISyncProblemSolutionType { DeleteLocal, DeleteRemote, OverwriteLocal, OverwriteRemote, Rename, RenameLocal, Skip, TempIgnore, DeleteLocalIndexError, ResolveIndexError, IgnorIndexError, DeleteLocalIndex, Ignore, IgnoreIndex, MarkIndexAsResolved, RenameFile, SkipFile, TemporarilyIgnore, TemporaryIgnoreFile,
        OverwriteLocalWithRemote = OverwriteLocal, OverwriteRemoteWithLocal = OverwriteRemote, RenameRemote = Rename } // 068's names for the types its solutions (068 SyncProblemSolutions) give

    /// <summary>
    /// The first seven names carry the same values, 0 to 6, as System.Windows.Forms.CloseReason;
    /// BACK through UserClosedForm follow at 7 to 10.
    /// </summary>
    public enum CloseReason
    {
        None,
        WindowsShutDown,
        MdiFormClosing,
        UserClosing,
        TaskManagerClosing,
        FormOwnerClosing,
        ApplicationExitCall,
        // Names the callers (068) use.
        BACK, Close, SystemRequest, UserClosedForm,
    }

    /// <summary>
    /// A struct of five bools, so it is copied on assignment and a default instance has every flag
    /// false.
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
