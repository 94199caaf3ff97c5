/*
 * Defines the numeric codes the client reports, a reporter contract, and a reporter that logs each
 * report locally and then sends it through IDashboardLogsApi. Report may append the innermost
 * exception's type, message and stack trace to the text. It then writes the local log line and
 * calls the API with the location, the code as both name and number, the assembly version and the
 * operating system text. Version and operating system are read lazily and kept once read. A
 * failure anywhere inside Report is swallowed, so reporting never throws to its caller.
 */
using ClientAPI.DashboardLog;
using Logging;
using DaldeNor;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace ErrorHandling
{
    /// <summary>
    /// Codes are grouped by hundreds, each group starting with a base value and the members without
    /// an explicit value counting up by one from the previous member.
    /// </summary>
    public enum LogCode
    {
        Success = 0,
        Dashboard_Startup = 1,
        Invalid_Credentials = 2,
        Dashboard_Recover = 3,
        Cancelled = 4,
        /// <summary>
        /// None is an ordinary code with value 5; the enum's zero value is Success, not None.
        /// </summary>
        None = 5,
        Info = 6,

        /// <summary>
        /// NC_ProxyError is 101 and NC_NoConnectorsAvailable is 107.
        /// </summary>
        NoConnection = 100,
        NC_ProxyError,
        NC_ProxyUnSupportedAuthentication,
        NC_InvalidSSLCertificate,
        NC_ProxyInvalidCredentials,
        NC_ProxyManagerNotInitialized,
        NC_PreferredConnectorNotAvailable,
        NC_NoConnectorsAvailable,
        /// <summary>
        /// An alias takes the value of the member it names, 101 here, and does not start a new
        /// number; the next group sets its own base anyway.
        /// </summary>
        UTILITIES_MACOS_GET_PROXY_ERROR = NC_ProxyError, // name used by Utilities.MacOS.ProxyDetector
        /// <summary>
        /// This is 102, the same number as NC_ProxyUnSupportedAuthentication.
        /// </summary>
        ProxyErr_UnknownAuthMethod = NC_ProxyUnSupportedAuthentication, // name used by Utilities.ProxyManager

        NoAccess = 200,
        NA_ServerHostKeyMismatch,

        /// <summary>
        /// LR_MountFailed is 301 and LR_Corrupt is 304; the aliases further down point at these
        /// numbers.
        /// </summary>
        LocalReplica = 300,
        LR_MountFailed,
        LR_PermissionDenied,
        LR_QuotaExceeded,
        LR_Corrupt,
        LR_ChangeDataLocationFailed,
        LR_ReindexFailed,

        RemoteReplica = 400,
        RR_QuotaExceeded,
        RR_PermissionDenied,
        RR_Activationfailed,
        RR_CreationFailed,

        Conflict = 500,
        Conflicts_Solved,
        ConflictSolvingFailed,

        /// <summary>
        /// Counting from 600, Unison_RemoteFileNameTooLong, the group's last member, is 622.
        /// </summary>
        Unison = 600,
        Unison_DangerReadme,
        Unison_ErrorDigesting,
        Unison_DestinationUpdated,
        Unison_ErrorCopyingDir,
        Unison_FileNameTooLong,
        Unison_GarbledLine,
        Unison_NoSuchFile,
        Unison_LogError,
        Unison_PathNotValid,
        Unison_PermissionDenied,
        Unison_NoSuchFile_PathTooLong,
        Unison_FailedFile,
        Unison_FailedToCreateProfile,
        Unison_ArchiveInconsistentState,
        Unison_Handler,
        Unison_ErrorWritingCommitLog,
        Unison_UnixFileNameNotAllowedInWindows,
        Unison_FileNameNotAllowedUnderWindows,
        Unison_FileNameNotUnicode,
        Unison_ArchiveDamaged,
        Unison_VirusDetected,
        Unison_RemoteFileNameTooLong,

        /// <summary>
        /// Pipe_ServerUnreachable is 701 and Pipe_InvalidHttpCredentials is 711.
        /// </summary>
        Pipe = 700,
        Pipe_ServerUnreachable,
        Pipe_ServerBug,
        Pipe_CreatePipeMsgHandlerFailed,
        Pipe_NoAccess,
        Pipe_PipeMsgHandler,
        Pipe_ClientBug,
        Pipe_CreatePipeMsgFailed,
        Pipe_CreatePipeMsgResponseFailed,
        Pipe_PipeMsgHandlerNotFound,
        Pipe_PipeTaskHandler,
        Pipe_InvalidHttpCredentials,

        /// <summary>
        /// FS_SolFS_NoDrivers is 801 and FS_EnableSpotlightIndexingFailed is 817.
        /// </summary>
        FileSystem = 800,
        FS_SolFS_NoDrivers,
        FS_ResyncedDrive,
        FS_FailedToRemoveArchives,
        FS_FailedToLoadvDrive,
        FS_FailedToRegisterSolFS,
        FS_FailedToDestroyImage,
        FS_FormattingFailed,
        FS_OpenFailed,
        FS_IncorrectPassword,
        FS_ImageNotFound,
        FS_FailedToRemoveMountingPoint,
        FS_FailedToSetModificationTime,
        FS_CreateFailed,
        FS_EncFSFailedToMount,
        FS_EncFSUnexpectedUnmount,
        FS_SetPermissionsFailed,
        FS_EnableSpotlightIndexingFailed,

        /// <summary>
        /// These continue the FileSystem numbering after FS_EnableSpotlightIndexingFailed, so
        /// inserting a member above shifts every value below it.
        /// </summary>
        FS_WebDAVOpenFailed,
        /// <summary>
        /// Counting from 818 for FS_WebDAVOpenFailed, this is 819 and FS_SolFSUnexpectedUnmount is
        /// 822.
        /// </summary>
        FS_WebDAVCloseFailed,
        FS_MacCorruptionDetection,
        FS_SolFSFailedToMount,
        FS_SolFSUnexpectedUnmount,

        Exception = 900,
        ClientCrash,

        /// <summary>
        /// Continues after ClientCrash, so these take 902 to 904.
        /// </summary>
        EX_InvocationException,
        EX_AppDomainException,
        EX_ApplicationException,
        /// <summary>
        /// ApplicationError is 904, so it shares its number with EX_ApplicationException;
        /// SendLogFile restarts at 1000.
        /// </summary>
        ApplicationError = EX_ApplicationException, // name used by Utilities.Windows.NetworkMonitor
        SendLogFile = 1000,
        
        /// <summary>
        /// VE_InvalidEmailAddress is 1101 and VE_EmailAddressExists 1107, so 1108 has no name.
        /// </summary>
        Validation_Error = 1100,
        VE_InvalidEmailAddress,
        VE_InvalidWorkspaceLabel,
        VE_WorkspaceLabelExists,
        VE_WorkspaceLabelBlackListed,
        VE_EmailAddressBlackListed,
        VE_InvalidPassword,
        VE_EmailAddressExists,
        /// <summary>
        /// Explicit values inside a group skip numbers; the members after one count up from it, so
        /// VE_PasswordsNotEqual is 1110.
        /// </summary>
        VE_WorkspaceAlreadyType = 1109,
        VE_PasswordsNotEqual,
        VE_InvalidDriveLetter,
        VE_NoCreateFileserverSelected,
        VE_InvalidComputerDescription,
        /// <summary>
        /// Counting would give 1114 here; the explicit 1115 leaves 1114 without a name.
        /// </summary>
        VE_InvalidPostalCode = 1115,

        /// <summary>
        /// ACC_CreationFailed is 1201 and ACC_CreationNotAllowed_MCK 1214.
        /// </summary>
        Account = 1200,
        ACC_CreationFailed,
        ACC_AlreadyLoggedOn,
        ACC_NotFound,
        ACC_ConfirmationExpired,
        ACC_NotConfirmedYet,
        ACC_FirstNameLastNameMissing,
        ACC_AddExistingAccountPipeMessageFailed,
        ACC_AddExistingAccountFailed,
        ACC_ResendConfirmationMailFailed,
        ACC_CreateNewAccountAndWorkspaceFailed,
        ACC_CreateNewAccountAndWorkspacePipeMsgFailed,
        ACC_SendMarketingQuestionAnswersFailed,
        ACC_CreationNotAllowed,
        ACC_CreationNotAllowed_MCK,

        Workspace = 1300,
        WS_ActivationFailed,
        WS_NotFound,
        WS_ChangeTypeFailed,
        /// <summary>
        /// WS_ChangeTypeFailed is 1303, so 1304 is skipped.
        /// </summary>
        WS_FailedToInitialize = 1305,
        WS_DeleteLocalWorkspaceFailed,
        WS_WorkspaceAvailablePipeMessageFailed,
        WS_CreateNewWorkspaceFailed,
        WS_RemovedOnServer,
        WS_RemoveGuestFailedNotOwner,
        WS_ReinviteFailedNotOwner,
        WS_AccessSettingsUpdateFailedNotOwner,
        WS_AccessSettingsUpdateFailed,
        WS_EmailToFolderUpdateFailedNotOwner,
        WS_EmailToFolderFailed,
        WS_NotPaidOwner,
        WS_NotPaidGuest,
        WS_MaxWorkspacesReached,
        WS_FailedAccessFilter,
        /// <summary>
        /// Counting from 1305 already reaches 1320 here; a member inserted above without a value
        /// would make the counted member before this one 1320 too, giving two names one number.
        /// </summary>
        WS_DataBaseNotEmptyOnImport = 1320,

        Authentication = 1400,
        AUTH_Failed,
        AUTH_AccountExpired,
        AUTH_AccountBlocked,
        AUTH_AccountNotAuthorized,

        ACL = 1500,
        ACL_ActivationFailed,
        ACL_DoubleWorkspaceLogonRequired,

        DataBase = 1700,
        DB_NonQueryFailed,
        /// <summary>
        /// DB_QueryFailed is 1702; SQLITE_TRANSACTION_FAIL on the line below counts on to 1703,
        /// while the two aliases after it point back to 1702 and 1701.
        /// </summary>
        DB_QueryFailed,
        // Names used by Utilities.Table.
        SQLITE_TRANSACTION_FAIL, SQLITE_QUERY_FAIL = DB_QueryFailed, SQLITE_NON_QUERY_FAIL = DB_NonQueryFailed,

        /// <summary>
        /// Logging and Updater are bare group bases with no members below them.
        /// </summary>
        Logging = 1800,
        Updater = 1900,

        FileSystemWatcher = 2000,
        FSW_FailedToStart,
        FSW_BufferOverflow,
        FSW_TimerFailed,
        FSW_Factory,
        FSW_Crashed,
        /// <summary>
        /// This is 2001, the value of FSW_FailedToStart.
        /// </summary>
        FSWatcherMacStartFailed = FSW_FailedToStart, // name used by Utilities.MacOS.FileSystemWatcher

        BI_UpdateFailed = 2100,

        IN_InvitationFailed = 2200,
        IN_AlreadyHasAccess,
        IN_EmailInvalid,
        /// <summary>
        /// IN_EmailInvalid is 2202, so 2203 has no name; the members after this one count from
        /// 2204.
        /// </summary>
        IN_InvitationSuccess = 2204,
        IN_ReInviteFailed,
        IN_NoUsersSelected,
        IN_NoRights,

        Payment = 2300,
        Payment_BuyWorkspaceFailed,
        Payment_UpgradeWorkspaceFailed,
        Payment_Close,

        WorkspaceFileNote = 2400,
        WorkspaceFileNotePermissionDenied,
        WorkspaceFileNote_CreateFromXMLFailed,

        FileHistory = 2500,
        FH_FileNotFound,
        FH_FilePathNotFound,
        FH_FileHasNoHistory,

        WorkspaceFile = 2600,
        WorkspaceFileState_ChangedFailed,
        WorkspaceFileState_PermissionDenied,
        WorkspaceFile_CreateFromXMLFailed,
        WorkspaceFile_NoChangeRequired,
        
        Upgrade = 2700,
        UpgradeRequired,
        Upgrade_NotAllowed,

        SyncReport = 2800,
        SR_WorkspaceFileNotFound,

        /// <summary>
        /// SE_InviteUserError is 2901 and SE_FolderLinkAllowed 2927; the explicit 2929 below leaves
        /// 2928 unnamed.
        /// </summary>
        SE_Error = 2900,
        SE_InviteUserError,
        SE_SendPrideRia,
        SE_AddWorkspaceFileNote,
        SE_ViewNotes,
        SE_ViewFileHistory,
        SE_ConnectWorkspace,
        SE_DisconnectWorkspace,
        SE_SyncWorkspace,
        SE_UpgradeFileserver,
        SE_AddFileserver,
        SE_ChangeFileStatus,
        SE_SendMessageHandlerRaiseEvent,
        SE_GetWindowName,
        SE_GetValue,
        SE_SendResponse,
        SE_GetOverLayType,
        SE_IsDrive,
        SE_GetToolTip,
        SE_OnDrive,
        SE_InviteAllowed,
        SE_AllowUpgrade,
        SE_GetFileserverType,
        SE_HasWriteAccess,
        SE_GetWorkspaceFileType,
        SE_SendFolderLink,
        SE_WidgetAllowed,
        SE_FolderLinkAllowed,
        SE_EnableShareWithClient = 2929,

        ConnectionWatcher = 3000,
        CW_FailedToStart,

        TG_FailedToUpdateName = 3100,
        TG_FailedToSetStatusToShredded,
        TG_FailedToShred,

        Syncing = 3200,
        SNC_ActionRequired,
        SNC_ChildKilled,
        SNC_UserActionRequired,
        SNC_SyncIssueSolvingFailed,

        LogSender = 3300,
        LS_ZipFileCreationFailed,
        LS_ZipFilePostFailed,
        LS_CleanUpFailed,

        Reboot = 3400,
        RB_RebootFailed,
        /// <summary>
        /// RB_RebootFailed is 3401; this explicit value starts a new number rather than continuing
        /// the Reboot group.
        /// </summary>
        WindowActivationFailed = 3500,

        Ignores = 3600,
        IGN_InvalidPattern,
        IGN_PatternExists,
        PathFilter = 3700,
        PF_RegexError,

        /// <summary>
        /// API_ServerUnreachable is 3801 and Invalid_SSL_Cert 3806.
        /// </summary>
        API = 3800,
        API_ServerUnreachable,
        API_InvalidResponse,
        API_TaskHandler,
        API_CreateApiResponseFailed,
        API_InvalidHttpCredentials,
        Invalid_SSL_Cert,

        DownloadGettingStartedFailed = 3900,

        DashboardApi = 4000,
        /// <summary>
        /// Declared out of order with an explicit value; DBAPI_TaskHandler below is still 4001
        /// because it is set explicitly.
        /// </summary>
        ReportStolen = 4081,
        /// <summary>
        /// Without its explicit value this member would count on from ReportStolen and become 4082.
        /// </summary>
        DBAPI_TaskHandler = 4001,

        Widget = 4100,
        WI_PersonalNotAllowed = 4101,

        FolderLink = 4200,
        FOL_PersonalNotAllowed = 4201,

        /// <summary>
        /// These codes are explicit and out of numeric order; for example
        /// Invalid_Authentication_method has 4287 although it comes after 4304.
        /// </summary>
        ApiError_MaxVaultsReached = 4267,
        API_PasswordExpired = 4302,
        Trial_Start = 4303,
        Trial_End = 4304,
        Invalid_Authentication_method = 4287,

        ApiError_TwoFactorSecret = 4305,
        ApiError_InvalidTwoFactorCode = 4306,

        /// <summary>
        /// Only these four locking codes exist, so 5002 to 5004 and 5006 to 5009 are unnamed.
        /// </summary>
        LockingError_Lock_Unknown = 5000,
        LockingError_Unlock_Unknown = 5001,
        LockingError_FileToUnlockIsNotLocked = 5005,
        LockingError_FormLoadError = 5010,

        UTIL_TimerFailed = 6000,

        // Added: names the business layer (065, 064) uses; where an existing code means the same, the name is an
        // alias of it, the others form the group below.
        UNISON_DANGER_README = Unison_DangerReadme, UNISON_GARBLED_LINE = Unison_GarbledLine,
        /// <summary>
        /// Both names here are 607. Because several names share one number, code.ToString() in
        /// Report can return any of the names for that number, so the name sent for a shared value
        /// is not fixed by which member the caller wrote.
        /// </summary>
        UNISON_NO_SUCH_FILE = Unison_NoSuchFile, UNISON_NO_SUCH_FILE_OR_DIRECTORY = Unison_NoSuchFile,
        UNISON_ERROR_IN_GET_LOGCH = Unison_LogError, UNISON_PATH_NOT_VALID = Unison_PathNotValid,
        PERMISSION_DENIED = Unison_PermissionDenied,
        UNISON_COMMIT_LOG_ERROR = Unison_ErrorWritingCommitLog, UNISON_FILENAME_NOT_ALLOWED_ON_CILENT = Unison_UnixFileNameNotAllowedInWindows,
        UNISON_FILENAME_NOT_ALLOWED_UNDER_WINDOWS = Unison_FileNameNotAllowedUnderWindows, UNISON_FILENAME_NOT_UTF_8 = Unison_FileNameNotUnicode,
        UNISON_ARCHIVE_DAMAGED = Unison_ArchiveDamaged, UNISON_CORRUPT_ARCHIVE = Unison_ArchiveDamaged, VIRUS_DETECTED = Unison_VirusDetected,
        REMOTE_FILE_NAME_TOO_LONG = Unison_RemoteFileNameTooLong, LOCAL_FILE_NAME_TOO_LONG = Unison_FileNameTooLong, UNISON_ERROR = Unison,
        PROFILE_FILE_ERROR = Unison_FailedToCreateProfile, SERVER_HOSTKEY_MISMATCH = NA_ServerHostKeyMismatch, DISK_QUOTUM_EXCEEDED = RR_QuotaExceeded,
        /// <summary>
        /// SolFS is 800 and SolFSCorrupt is 304, the value of LR_Corrupt.
        /// </summary>
        SolFS = FileSystem, SolFSNoDrivers = FS_SolFS_NoDrivers, SolFSOpen = FS_OpenFailed, SolFSPassword = FS_IncorrectPassword,
        SolFSImageMissing = FS_ImageNotFound, SolFSMountingPoints = FS_FailedToRemoveMountingPoint, SolFSCreate = FS_CreateFailed,
        SolFSDestroy = FS_FailedToDestroyImage, SolFSRegistrationKey = FS_FailedToRegisterSolFS, SolFSCorrupt = LR_Corrupt,
        VirtualDriveMountFailed = LR_MountFailed, VirtualDriveFailedToOpen = FS_OpenFailed, VirtualDriveFailedToCreate = FS_CreateFailed,
        VirtualDriveFailedToDestroy = FS_FailedToDestroyImage, WV_MountFailed = FS_WebDAVOpenFailed, WV_UnmountFailed = FS_WebDAVCloseFailed,
        EncFSDriveFailedToSetCorrectPermissions = FS_SetPermissionsFailed, ERR_API_Connection = API_ServerUnreachable,
        ERR_API_ConnectionCertificate = Invalid_SSL_Cert, ERR_API_Handling = API_TaskHandler, ServerResponseInvalid = API_InvalidResponse,
        /// <summary>
        /// ERR_API_Handling, FailedToHandleApiResponse, ApiTasksException and API_TaskHandler all
        /// carry 3803.
        /// </summary>
        FailedToHandleApiResponse = API_TaskHandler, ApiTasksException = API_TaskHandler, API_GETCLIENTSETTINGS_CREATED_RESPONSE_FAILED = API_CreateApiResponseFailed,
        /// <summary>
        /// AclError is 1500; because BusinessLayer below sets 7000 explicitly, these aliases do not
        /// affect any later numbering.
        /// </summary>
        ERR_LOGON_IncorrectLogonDetails = Invalid_Credentials, EXCEPTION_HANDLED = Exception, AclError = ACL,

        /// <summary>
        /// ERR_API_ServerError is 7001 and CryptoBadCertificate, the last member before
        /// PresentationLayer, is 7033.
        /// </summary>
        BusinessLayer = 7000,
        ERR_API_ServerError, API_GETCLIENTSETTINGS_REQUEST_FAILED, UpgradeFailed, ClientUpgradeFailed, Unknown, CONFIGURATION_ERROR,
        CONNECTOR_CONSTRAINTS, GENERATE_HELPER_SCRIPT_ERROR, PROXY_NOT_SUPPORTED_ERROR, UNISON_KILLED, INCOMPATIBLE_ARCHIVE,
        UnisonEventParseFailed, InconsistentDatabase, ENCOUD_ERR_CREATING_MKDIR, PERMI_DENIED_CREATE_FOLDER, ERROR_IN_DIRECTORY_CREATION,
        VDR_CREATION_FAILED, VDR_DESTRUCT_FAILED, VD_EXCEPTION, VirtualDriveFailedToClose, VirtualDriveUnexpectedUnmount, VirtualDriveUnknownError,
        SMH_EnableShareWithClientFailed, SMH_FolderLinkAllowedFailed, SMH_GetValueFailed, SMH_HandlingError, SMH_InviteAllowedFailed,
        SMH_IsDriveFailed, SMH_OnDriveFailed, UI_POLLMESSAGE_FAILED_PARSING_MESSAGE, WorkspaceSynchronizerDeleteFailed,
        registryDriveMappingsFailed, CryptoBadCertificate,
        // Added: names the presentation layer (068) uses.
        PresentationLayer = 8000, ACCOUNT_NOT_FOUND,
        ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_ACCOUNT,
        ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_WORKSPACE, ADDRESSBOOK_ERROR, APINotAvailable,
        API_NO_ACCOUNT, APP_CREATE_ACCOUNT_ERROR, APP_CREATE_ACCOUNT_INVALID_FILESERVER_NAME,
        APP_INVALID_DRIVE_LABEL, APP_TEAM_OR_PERSONAL_FILESERVER_REQUIRED, AccessSettings1404,
        AccountCreationDisabled, AccountCreationProhibited, AccountDoesNotExist, AccountExpired,
        AccountsFactoryCouldNotReturnLoggedOnWithHighestPermissions, AddAccountResponseError,
        AddAccountStoreClientCertificateException, AddAccountWizardHasNoWorkspacePermissions,
        AddExistingAccountResponded, AppDomainCrashed, CSV_IMPORT_FAILED, CSV_PARAMETERS_NOT_SET,
        ClientCrashDetected, ClientStarting, ClientUpdateFailed, Client_Account_Handle_Account_Error,
        Client_Certificate_Enter_Password_Error, CommunicationFailed, ComputerDescriptionEmptyValue,
        CreateAccountResponded, CreateVault_VaultLabelExists, CreateVault_VaultNameExists,
        DORNEVIO_WORKSPACE_LABEL_USED, DashboardApiGuiError, DashboardApiTaskFailed, DatabaseOperationFailed,
        /// <summary>
        /// Default is a counted member in the 8000 range; default(LogCode), such as an unset
        /// LogObject.code, is 0, that is Success.
        /// </summary>
        Default, DeviceLimitReachedError, ENDACCOUNTTRIAL_PIPEMSG_RECEIVED, ERROR_SYNCING,
        EXCEPTION_OCCURED_WHILE_ADDING_ACCOUNT, EXCEPTION_WHILE_OPENING_EMAIL_CERTIFICATE,
        E_Playground_CurrentPathNotDefined, E_Replica_AccountNotLoggedOn, ErrorFailedToAddAllWorkspaces,
        ErrorGetWorkspace, ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, FAILED_PIPEMSG_HANDLER_CREATE,
        FETCHER_FAILED, FILESERVER_LABEL_BAD_CHARACTERS, FILESERVER_LABEL_FORBIDDEN, FILESERVER_LABEL_TOO_LONG,
        FILESERVER_TOO_SHORT, FailedToDetectUpdateNeed, FailedToDownloadGettingStarted, FileSyncRelated,
        GMAIL_CREDENTIALS_NOT_SET, GMAIL_IMPORT_FAILED, GMAIL_LOGIN_FAILED, GMAIL_PARAMETERS_NOT_SET,
        GUI_ADDING_ACCOUNT_FAILED, GUI_ADD_ACCOUNT_INVALID_CREDENTIALS, GUI_ADD_EXISTING_ACCOUNT_FAILED,
        GUI_PASSWORD_NOT_VALID, GenericAutoUpdateDownloadFailure, GetFilerserverInfo_DeviceLimitReached,
        GetFilerserverInfo_ServerNotLicenced, GuestCancellationNoGuestsSelected, GuiAddingExistingAccountError,
        GuiAddingExistingAccountFailed, GuiError, GuiFailResendConfirmation, GuiFailedResendInvitation,
        GuiWorkspaceDataLocationChangeFailed, GuiWorkspaceReindexReplicaNotFound, IGNORE_EMPTY,
        IGNORE_PATTERN_EXISTS, INVALID_DEVICE_DETECTED, INVALID_EMAIL_ERROR, INVALID_WORKSPACE_LABEL,
        IncorrectProxySettings, InvokerCreationFailed, LOCAL_DATABASE_INCORRECT, LOCAL_REPLICA_ACTIVATE,
        LOCAL_REPLICA_ACTIVATE_DATABASE_NOT_EMPTY, LOCAL_REPLICA_NOT_FOUND, LetItThrow,
        LockFormCouldNotBeInitialized, LockFormOnLockClicked, LockedCouldNotGetLockFromDb, LockedCouldNotUnlock,
        LockedErrorInitializingLockForm, LoginOnFailedNoCertificateFound, LogonEmailNotConfirmed, LogonInvalidEmail,
        LogonPasswordNotCorrect, LogonWorkspaceInviteSent, MFLicensePasswordExpiredWarning, MISC_EVENT, Migration,
        ND_ACTIVATE_WORKSPACE_TASK_DB_EMPTY, ND_CREATE_DRIVE, ND_INIT, ND_MOUNT_DRIVE,
        ND_UNISON_RUNNING_BEFORE_INITIALIZED, ND_WORKSPACE_TASK_NO_LOGGEDON_USERS, ND_WS_TASK_APPLY_ACCESS_FILTERS,
        NEED_AT_LEAST_ONE_BOX_SELECTED, NO_ACCOUNT_LOGGED_ON, NO_PERMISSION_TO_INVITE, NewSyncTaskFailed,
        NewSyncTaskFailure, NoAccountLoggedOnWithPermissionsForWorkspace, NoPermissionsForWorkspace,
        NotAuthorisedForDatabaseAction, OUTLOOK_CFI_RETRIEVEING_FAILED, OUTLOOK_CFS_RETRIEVEING_FAILED,
        OUTLOOK_CONSIDERED_UNSAFE, OUTLOOK_EXPRESS_IMPORT_FAILED, OUTLOOK_IMPORT_FAILED,
        OUTLOOK_NS_RETRIEVING_FAILED, OUTLOOK_WEB_ACCESS_ENABLED, PARSE_VERSION_RESPONSE,
        PIPEMSG_ERROR_DELETELOCALWORKSPACE, PIPEMSG_HANDLER_ERROR, PIPE_MSG_INFO_OFFSET, PIPE_RESPONSE_ERROR,
        PipeMessage, PipeMsgFailed, PipeMsgHandlerDashboardAccountConfirmedError, Problems_Sync_Unsecure_Request,
        ProxyError, ProxyFailed, RMDestroyScripts, RebootProcessFailed, RemoveWorkspaceError,
        RenameSyncProblemSolutionFilenameFailure, ResendConfirmationMailResponded, SHARED_BAD_EMAIL_FORMAT,
        SHRLDH0002, SHRLDH0003, STARTACCOUNTTRIAL_PIPEMSG_RECEIVED, SYNC_UNKNOWN_REASONS, S_005_006_GENERAL_ERROR,
        SetNotification_PathNeitherFileNorDirectory, StartupFailed, StartupServiceFailed,
        SyncProblemDirectoryCleanup, SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem,
        SyncProblemHandlerFailedToSolveSyncProblems, SyncProblems, TheftGuardRelated,
        TwoFactorAuthMissingTwoFactorSecret, UNABLE_TO_DELETE_NO_ACL, UNABLE_TO_VALIDATE_LABEL_UNIQUENESS,
        UNEXPECTED_ERROR, UNKNOWN_PIPEMSG_HANDLER_TYPE, UPGRADE_WORKSPACE_FAILED_NO_PERMISSIONS, UnhandledException,
        UnknownExceptionTreshold, UpdateLocationNameFailed, UpdaterRunFailed, UpdaterTask, UserBehaviourRelated,
        VaultCouldNotBeActivated, VaultLabelCharactersError, VaultLabelLengthError, VaultLabelNotAllowedError,
        VaultNameNotAllowedError, WORKSPACE_LABEL_NOT_VALIDATED, WORKSPACE_TYPE_OFF, WRONG_DATA,
        WorkspaceAccountNotInvitedToWorkspace, WorkspaceOutOfSync, Workspace_For_Replica_Not_Found,
        accountAddingAccountAndVaultCouldNotBeCreated, accountAddingAccountCouldNotBeCreated,
        accountAddingPasswordNotComplex, accountAddingPasswordsDoNotMatch, accountAddingUserCouldNotBeCreated,
        accountAlreadyLoggedOnError, accountDeletedPendingRemoval, accountLogOnBannedError, accountStatusCheckFailed,
        addExistingAccountGetPermsError, addexistingaccountAccountAddingFailed, certOrKeyInvalid,
        loadCertErrorCouldNotOpenCert, passwordOrUsernameWrong, resendConfirmationMailResponseFailed,
        /// <summary>
        /// NoError is explicit and is 0, so it does not continue the 8000 count; Success and
        /// NoError share 0.
        /// </summary>
        samlCanceledMessage, InvalidContactEmail, MustSelectContact, NoError = Success
    }

    /// <summary>
    /// The contract callers report through; Version and CurrentOperatingSystem are read-only, the
    /// others can be set.
    /// </summary>
    public interface IErrorReporter
    {
        string Version
        {
            get;
        }

        /// <summary>
        /// ErrorReporter passes this value unchanged as the first argument of every api.Log call.
        /// </summary>
        string LocationID { get; set; }

        string SecureLogUrl
        {
            get;
            set;
        }

        string CurrentOperatingSystem
        {
            get;
        }

        WebProxy SecureProxy
        {
            get;
            set;
        }

        /// <summary>
        /// ErrorReporter's implementation never lets an exception out, so callers need no try
        /// around it.
        /// </summary>
        void Report(LogCode code, string message, Exception ex=null);
    }

    /// <summary>
    /// Sends each report to the dashboard log API together with the location, application version
    /// and operating system.
    /// </summary>
    class ErrorReporter : IErrorReporter
    {
        /// <summary>
        /// Stays null until Version reads the assembly version successfully.
        /// </summary>
        private string version;

        /// <summary>
        /// Stays null until CurrentOperatingSystem reads a non-empty value.
        /// </summary>
        private string operatingSystem;

        /// <summary>
        /// The only remote sink; Report calls it once per report.
        /// </summary>
        private readonly IDashboardLogsApi api;

        public ErrorReporter (IDashboardLogsApi api)
        {
            this.api = api;
        }

        public string CurrentOperatingSystem
        {
            get
            {
                // The value is cached only on success; after a failure the error text is returned
                // and not stored, so the next read tries again.
                if (string.IsNullOrEmpty (this.operatingSystem))
                {
                    try
                    {
                        // An empty result is not treated as cached, so it is read again on every
                        // access.
                        this.operatingSystem = CurrentEnvironment.CurrentOperatingSystem.ToString();
                    }
                    catch (Exception ex)
                    {
                        // This error text is returned in place of the operating system, so Report
                        // sends it in that field.
                        return string.Format("An error occurred while getting the Operating System: {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
                    }
                }
                return this.operatingSystem;
            }
        }

        public string Version
        {
            get
            {
                // Same caching rule as the operating system: only a version that was read
                // successfully is kept.
                if (string.IsNullOrEmpty(this.version))
                {
                    try
                    {
                        // This is the version of the assembly holding this class, not necessarily
                        // of the application entry assembly.
                        this.version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                    catch (Exception ex)
                    {
                        // As with the operating system, the error text itself is sent as the
                        // version in Report.
                        return string.Format("An error occurred while getting the Assembly version: {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
                    }
                }
                return this.version;
            }
        }

        public string LocationID {get; set;}

        public string SecureLogUrl { get; set; }

        public WebProxy SecureProxy { get; set; }

        /// <summary>
        /// The local log Report writes to before each remote send.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ErrorReporter));

        /// <summary>
        /// Any int is accepted; a number with no named member still converts and is then sent as
        /// its plain number text.
        /// </summary>
        public static LogCode ToLogCode(int code)
        {
            // Example: ToLogCode(1108) falls in the gap between VE_EmailAddressExists (1107) and
            // VE_WorkspaceAlreadyType (1109), so Report sends "1108" as the name and 1108 as the
            // number.
            return (LogCode)code;
        }

        public void Report(LogCode pCode, string pMsg, Exception pEx = null)
        {
            // One outer try covers the message building, the local log and the API call.
            try
            {
                // A report with an exception has the innermost exception's type, message and stack
                // trace appended after the caller's message.
                if (pEx != null)
                {
                    // If the walk throws, pEx keeps the level reached so far and the report goes
                    // on with it.
                    try
                    {
                        // Walks at most 10 levels of InnerException, so a very deep or looping
                        // chain ends on the exception reached after 10 steps instead of hanging.
                        for (int i = 10; pEx.InnerException != null && i > 0; pEx = pEx.InnerException, i--)
                        {
                            // do a couple times at max to find the innermost exception
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // A null pMsg gives an empty builder, so the text starts with the newline.
                    StringBuilder msg = new StringBuilder(pMsg);
                    // Example: "Sync failed" with an innermost IOException "Disk full" gives "Sync
                    // failed", a newline, "IOException: Disk full", then the stack trace; a null
                    // stack trace adds only a line break.
                    msg.Append(Environment.NewLine);
                    msg.AppendLine(pEx.GetType().Name + ": " + pEx.Message);
                    msg.AppendLine(pEx.StackTrace);
                    // Reassigning pMsg makes both the local log line and the remote call carry the
                    // extended text; the caller's own variables are untouched.
                    pMsg = msg.ToString();
                }

				// Written to the local log before the remote call, so the event is kept locally
				// even if sending fails.
				log.Info (string.Format ("Reported event with code {0}[{1}]: {2}", (int)pCode, pCode.ToString(), pMsg));

				// Only carries code and message into the api.Log call on the next statement.
				var logobject = new LogObject { code = pCode, message = pMsg };

				// The code is sent both as its name and as its number; for a value with no named
				// member both hold the number.
				api.Log (this.LocationID, logobject.message, logobject.code.ToString (), (int)logobject.code, this.Version, this.CurrentOperatingSystem);
			}
            catch (Exception)
            {
                // this function should not throw an exception
            }
        }
    }

	/// <summary>
	/// Plain holder of one report; in this file Report creates and reads it.
	/// </summary>
	class LogObject
	{
		/// <summary>
		/// Left unset, this is 0, that is Success.
		/// </summary>
		public LogCode code;
		public string message;
	}
}
