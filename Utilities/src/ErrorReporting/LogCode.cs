// Logcodes and explanations used by SolFS to define the message of the log.
// The logmessage of the logclass itself won't contain any details about the message.
// The logmessage string value will be used as the content of the error message in the SolFS log.
// Explanations (documentation) of the logs should be added in the comments of the code.

namespace Utilities.ErrorReporting {
    /// <summary>
    /// Codes are grouped in blocks of 100, with the round value as the general code of each
    /// category; the numbers are written to logs, so existing values must not be renumbered.
    /// </summary>
    public enum LogCode {
        //Log codes for success, cancelled
        Success = 0,
        /// <summary>
        /// Codes below 100 report outcomes and startup events, not errors.
        /// </summary>
        Dashboard_Startup = 1,
        Incorrect_Password = 2,
        Dashboard_Recover = 3,
        Cancelled = 4,
        None = 5,
        Info = 6,

        // Errors codes of the webserver API part
        // Network errors, on a network overall scale
        NoConnection = 100,
            // Nework exception, either no connection could be made, or the connection was lost, a check of connectivity should be performed
        NC_ProxyError = 101, // Error while communicating with the proxy server
        /// <summary>
        /// Raised when the proxy asks for an authentication scheme the client cannot answer.
        /// </summary>
        NC_ProxyUnSupportedAuthentication = 102,
            // The authentication method used by the proxy is not supported (e.g. Digest).
        NC_InvalidSSLCertificate = 103, // An site or proxy certificate error was encountered.
        NC_ProxyInvalidCredentials = 104, // The proxy server rejected the request.
        NC_ProxyManagerNotInitialized = 105, // Internal to proxy manager start up failure
        NC_PreferredConnectorNotAvailable = 106, // The preferred connector could not be created on system.
        NC_NoConnectorsAvailable = 107, // There are no connector methods available on the system.

        // Cannot access because no permission
        NoAccess = 200,
        /// <summary>
        /// Logged when the stored host key does not match what the remote side presents.
        /// </summary>
        NA_ServerHostKeyMismatch = 201, // The remote hostkey saved for Unison matching is incorrect!

        // Errors occuring for a local replica of a workspace
        LocalReplica = 300, // General error for local replica
        LR_MountFailed = 301, // Cannot mount the local repica, this can be caused by several issues.
        /// <summary>
        /// This permission code belongs to the local replica, unlike RR_PermissionDenied and
        /// Unison_PermissionDenied.
        /// </summary>
        LR_PermissionDenied = 302,
            // Can be caused by SolFS (security breach!), Unison or the 'pipe' (receing http connection violating).
        LR_QuotaExceeded = 303, // Diskspace of local replica device exceeded!
        LR_Corrupt = 304, // Database of local replica corrupt?
        LR_ChangeDataLocationFailed = 305, // Failed to change the location of the data folder of SolFS

        // Errors occuring for a remote replica of a workspace
        RemoteReplica = 400, // General error for remote replica
        RR_QuotaExceeded = 401, // Diskspace for remote replica of fileserver exceeded!.
        RR_PermissionDenied = 402, // No permission to access the remote file.
        RR_Activationfailed = 403, // The activation of the remote (host) replica failed.
        RR_CreationFailed = 404, // The creation of the remote (host) replica failed.

        // Conflicts ocurred
        Conflict = 500, // A conflict has been solved by SolFS.
        Conflicts_Solved = 501, // SolFS has solved a conflict induced by Unison's duplicate names.
        ConflictSolvingFailed = 502, // SolFS could not solve a conflict.

        // Unison errors
        Unison = 600,
        /// <summary>
        /// Unison codes mirror individual failure messages of the Unison sync tool, so each maps to
        /// one recognised output case.
        /// </summary>
        Unison_DangerReadme = 601,
        Unison_ErrorDigesting = 602,
        Unison_DestinationUpdated = 603,
        Unison_ErrorCopyingDir = 604,
        Unison_FileNameTooLong = 605,
        Unison_GarbledLine = 606,
        Unison_NoSuchFile = 607,
        Unison_LogError = 608,
        Unison_PathNotValid = 609,
        Unison_PermissionDenied = 610,
        Unison_NoSuchFile_PathTooLong = 611,
        Unison_FailedFile = 612, // Failed file (probably) because of inconsistency with archiving
        Unison_FailedToCreateProfile = 613, // Ourput from commander was a 'fail' just after creation
        Unison_ArchiveInconsistentState = 614, // Unison thinks the archive is incorrect, it validated the archive and fixed it before the subsequent synchronization attempt.
        Unison_Handler = 615, // Unision could not start due to unsolvable problems in logfile
        Unison_ErrorWritingCommitLog = 616,
        /// <summary>
        /// Covers Unix file names containing characters that Windows does not allow.
        /// </summary>
        Unison_UnixFileNameNotAllowedInWindows = 617,
            // GIANT issue: Unix file seen but filename will not be allowed on Windows because it contains special character. Unison cannot resolve this currently!
        Unison_FileNameNotAllowedUnderWindows = 618,
            // Can happen in both directions. Syncing from Windows to Unix even allows to sync files that cannot distinduished. These will result in failed syncactions later on.
        Unison_FileNameNotUnicode = 619, // Filename not UTF8 encoded, and thus not syncable. 
        Unison_ArchiveDamaged = 620, // Unison archive damaged due to shutting down syncerprocess in the middle of syncing.
        Unison_VirusDetected = 621, // Windows Defender did a virus scan and locked the file. 

        // Pipe errors SolFS (client) <> Windows Service (server)

        // Can't reach the Windows service due to permission problems or because it's the service doesn't accept yet
        Pipe = 700,
        /// <summary>
        /// Pipe codes from 701 to 704 cover reaching or being refused by the Windows service; those
        /// from 705 onward point to internal faults.
        /// </summary>
        Pipe_ServerUnreachable = 701,
        Pipe_ServerBug = 702,
        Pipe_CreatePipeMsgHandlerFailed = 703,
        /// <summary>
        /// Raised when the connecting account's SID differs from the interactively logged-on user.
        /// </summary>
        Pipe_NoAccess = 704, // SID of connected user differs from local logged on user

        // 'Clearly' a bug
        Pipe_PipeMsgHandler = 705,
        Pipe_ClientBug = 706,
        Pipe_CreatePipeMsgFailed = 707,
        Pipe_CreatePipeMsgResponseFailed = 708,
        Pipe_PipeMsgHandlerNotFound = 709,
        Pipe_PipeTaskHandler = 710,

        // File system errors (drivers, encrypting, decrypting, images, etc.), usually system bugs, possibly caused by platform correctness errors.
        FileSystem = 800,
        FS_SolFS_NoDrivers = 801,
        FS_ResyncedDrive = 802,
        FS_FailedToRemoveArchives = 803,
        FS_FailedToLoadvDrive = 804,
        FS_FailedToRegisterSolFS = 805,
        FS_FailedToDestroyImage = 806,
        FS_FormattingFailed = 807,
        FS_OpenFailed = 808,
        FS_IncorrectPassword = 809,
        FS_ImageNotFound = 810,
        FS_FailedToRemoveMountingPoint = 811,
        FS_FailedToSetModificationTime = 812,
        FS_CreateFailed = 813,
        FS_EncFSFailedToMount = 814,
        FS_EncFSUnmountByUser = 815,
        FS_SetPermissionsFailed = 816,
        FS_EnableSpotlightIndexingFailed = 817,

        // Exceptions, wrong usage (and probably bugs)
        Exception = 900,
        ClientCrash = 901,
        EX_InvocationException = 902,
        EX_AppDomainException = 903,
        EX_ApplicationException = 904,

        // OLD ERROR CODE
        SendLogFile = 1000,

        // Validation errors, occur if the checks fail.
        Validation_Error = 1100,
        VE_InvalidEmailAddress = 1101,
        VE_InvalidWorkspaceLabel = 1102,
        VE_WorkspaceLabelExists = 1103,
        VE_WorkspaceLabelBlackListed = 1104,
        VE_EmailAddressBlackListed = 1105,
        VE_InvalidPassword = 1106,
        VE_EmailAddressExists = 1107,
        /// <summary>
        /// The value 1108 is not used in this block.
        /// </summary>
        VE_WorkspaceAlreadyType = 1109,
        VE_PasswordsNotEqual = 1110,
        VE_InvalidDriveLetter = 1111,
        VE_NoCreateFileserverSelected = 1112,
        VE_InvalidComputerDescription = 1113,
        VE_InvalidPhoneNumber = 1114,
        VE_InvalidPostalCode = 1115,

        // Account errors and exceptions
        Account = 1200,
        ACC_CreationFailed = 1201,
        ACC_AlreadyLoggedOn = 1202,
        ACC_NotFound = 1203,
        ACC_ConfirmationExpired = 1204,
        ACC_NotConfirmedYet = 1205,
        ACC_FirstNameLastNameMissing = 1206,
        ACC_AddExistingAccountPipeMessageFailed = 1207,
        ACC_AddExistingAccountFailed = 1208,
        ACC_ResendConfirmationMailFailed = 1209,
        ACC_CreateNewAccountAndWorkspaceFailed = 1210,
        ACC_CreateNewAccountAndWorkspacePipeMsgFailed = 1211,
        ACC_SendMarketingQuestionAnswersFailed = 1212,
        ACC_CreationNotAllowed = 1213,
        ACC_CreationNotAllowed_MCK = 1214,

        // Workspace errors and exceptions
        Workspace = 1300,
        WS_ActivationFailed = 1301,
        WS_NotFound = 1302,
        WS_ChangeTypeFailed = 1303,
        /// <summary>
        /// The value 1304 is not used in this block.
        /// </summary>
        WS_FailedToInitialize = 1305,
        WS_DeleteLocalWorkspaceFailed = 1306,
        WS_WorkspaceAvailablePipeMessageFailed = 1307,
        WS_CreateNewWorkspaceFailed = 1308,
        WS_RemovedOnServer = 1309,
        WS_RemoveGuestFailedNotOwner = 1310,
        WS_ReinviteFailedNotOwner = 1311,
        WS_AccessSettingsUpdateFailedNotOwner = 1312,
        WS_AccessSettingsUpdateFailed = 1313,
        WS_EmailToFolderUpdateFailedNotOwner = 1314,
        WS_EmailToFolderFailed = 1315,
        WS_NotPaidOwner = 1316,
        WS_NotPaidGuest = 1317,

        // Authentication errors
        Authentication = 1400,
        AUTH_Failed = 1401,
        AUTH_AccountExpired = 1402,
        AUTH_AccountBlocked = 1403,
        AUTH_AccountNotAuthorized = 1404,

        // Errors when starting the Access Control List
        ACL = 1500,
        ACL_ActivationFailed = 1501,
        ACL_DoubleWorkspaceLogonRequired = 1502,

        // Addresbook errors
        AddressBook = 1600,
        ABOOK_ImportFailed = 1601,
        /// <summary>
        /// The GMail codes separate bad credentials, a captcha challenge and other failures so each
        /// can be reported differently.
        /// </summary>
        AB_GMailCredentials = 1602, // username and password invalid
        AB_GMailCaptcha = 1603, // captcha
        AB_GMailUnknown = 1604, // unknown error occurred
        AB_OutlookExpressNotFound = 1605,
            // registry entry not found, user not checking if outlook express installed? -> or settings for it not present?
        AB_OutlookExpressUnknown = 1606, // unknown error occurred
        AB_OutlookNotFound = 1607,
            // registry entry not found, user not checking if outlook installed? -> or settings for it not present?
        AB_OutlookUnknown = 1608, // unknown error occurred
        AB_GMailSettingsError = 1609, // gmail username or pass empty
        AB_CSVSettingsError = 1610, // csv file is empty
        AB_OutlookExpressNoContacts = 1611, // there are no contacts in the addressbook
        AB_NoContactProviderSelected = 1612, // No outlookprovider selected
        AB_CSVNoFile = 1613, // there is no file connected to this provider
        AB_CSVNoCSVFile = 1614, // the file is not a csv file
        AB_CSVFileNotFound = 1615, // the file could not be found
        AB_NoContactsSelected = 1616, // None of the contacts selected to invite

        // Database errors. These occur if the cached SQLlite database cannot be accessed correctly or cannot be adjusted correctly.
        // This is an issue for bugfixing.
        DataBase = 1700,
        DB_NonQueryFailed = 1701,
        DB_QueryFailed = 1702,

        // Logging, not used that much, oldish log mechanism
        Logging = 1800,
        ERROR_WRITING_MEMORY_TO_FILE = Logging, // name used by Utilities.Windows.CurrentMemoryLogger

        // Auto updater
        Updater = 1900,

        // FileSystemWatcher errors. Internal bugs and by load of system overall.
        FileSystemWatcher = 2000,
        FSW_FailedToStart = 2001,
        FSW_BufferOverflow = 2002,
        FSW_TimerFailed = 2003,
        FSW_Factory = 2004,
        FSW_Crashed = 2005,

        // Badge Icon error
        BI_UpdateFailed = 2100,

        // Invitation errors
        IN_InvitationFailed = 2200,
        IN_AlreadyHasAccess = 2201,
        IN_EmailInvalid = 2202,
        /// <summary>
        /// A success value sits among invitation errors; 2203 is not used.
        /// </summary>
        IN_InvitationSuccess = 2204,
        IN_ReInviteFailed = 2205,
        IN_NoUsersSelected = 2206,
        IN_NoRights = 2207,

        // Payment errors. The setup of the payment process (close the pop-up for example)
        Payment = 2300,
        Payment_BuyWorkspaceFailed = 2301,
        Payment_UpgradeWorkspaceFailed = 2302,
        Payment_Close = 2303,

        // WorkspaceFileNote errors and exceptions
        WorkspaceFileNote = 2400,
        WorkspaceFileNotePermissionDenied = 2401,
        WorkspaceFileNote_CreateFromXMLFailed = 2402,

        // File history errors and exceptions
        FileHistory = 2500,
        FH_FileNotFound = 2501,
        FH_FilePathNotFound = 2502,
        FH_FileHasNoHistory = 2503,

        // WorkspaceFile errors and exceptions
        WorkspaceFile = 2600,
        WorkspaceFileState_ChangedFailed = 2601,
        WorkspaceFileState_PermissionDenied = 2602,
        WorkspaceFile_CreateFromXMLFailed = 2603,
        WorkspaceFile_NoChangeRequired = 2604,

        // Errors if the UI prohibits accessing a workspace (but syncing is allowed) and requires upgrading the workspace to a paid account.
        // This code is not thrown is the webserver prohibits the sync process for some reason.
        Upgrade = 2700,
        /// <summary>
        /// Used only when the UI blocks access; a sync refused by the server does not log this
        /// code.
        /// </summary>
        UpgradeRequired = 2701,
        Upgrade_NotAllowed = 2702,

        // Logic errors of the report screen.
        SyncReport = 2800,
        SR_WorkspaceFileNotFound = 2801,

        // General logic errors or bugs in the SolFS explorer extensions, either local or global.
        SE_Error = 2900,
        SE_InviteUserError = 2901,
        SE_SendPrideRia = 2902,
        SE_AddWorkspaceFileNote = 2903,
        SE_ViewNotes = 2904,
        SE_ViewFileHistory = 2905,
        SE_ConnectWorkspace = 2906,
        SE_DisconnectWorkspace = 2907,
        SE_SyncWorkspace = 2908,
        SE_UpgradeFileserver = 2909,
        SE_AddFileserver = 2910,
        SE_ChangeFileStatus = 2911,
        SE_SendMessageHandlerRaiseEvent = 2912,
        SE_GetWindowName = 2913,
        SE_GetValue = 2914,
        SE_SendResponse = 2915,
        SE_GetOverLayType = 2916,
        SE_IsDrive = 2917,
        SE_GetToolTip = 2918,
        SE_OnDrive = 2919,
        SE_InviteAllowed = 2920,
        SE_AllowUpgrade = 2921,
        SE_GetFileserverType = 2922,
        SE_HasWriteAccess = 2923,
        SE_GetWorkspaceFileType = 2924,
        SE_SendFolderLink = 2925,
        SE_WidgetAllowed = 2926,
        SE_FolderLinkAllowed = 2927,

        // Connection watcher failures
        ConnectionWatcher = 3000,
        CW_FailedToStart = 3001,

        // Trash can errors: renaming the file and moving it to the right folder both failed.
        TG_FailedToUpdateName = 3100,
        TG_FailedToSetStatusToShredded = 3101,
        TG_FailedToShred = 3102,

        // Unknown sync issue occurred.
        Syncing = 3200,
        SNC_ActionRequired = 3201, // The user action of is required to continue the outgoing sync process.
        /// <summary>
        /// Logged when the watching parent process killed a sync child that hung or did not exit
        /// cleanly, for example while waiting for a password.
        /// </summary>
        SNC_ChildKilled = 3202, // A sync process could not successfully finish or did not exit gracefully for example entering a password (killed by parent process watching the process). 
        SNC_UserActionRequired = 3203, // An sync task has halted because one or more files could not be automatically resolved, and thus the user has to intervene in order to resolve the issue.
        SNC_SyncIssueSolvingFailed = 3204, // A failure has occured while assisting a user in solving a sync issue.

        // log sender
        LogSender = 3300,
        LS_ZipFileCreationFailed = 3301,
        LS_ZipFilePostFailed = 3302,
        LS_CleanUpFailed = 3303,

        // Reboot service errors.
        Reboot = 3400,
        RB_RebootFailed = 3401,

        WindowActivationFailed = 3500,

        // Ignore pattern errors.
        Ignores = 3600,
        IGN_InvalidPattern = 3601,
        IGN_PatternExists = 3602,

        // Failure to access the .solfsignore file. Caused by platform errors.
        PathFilter = 3700,
        /// <summary>
        /// Raised when an ignore-file pattern cannot be compiled into a regex.
        /// </summary>
        PF_RegexError = 3701,

        // Errors related to the local Webserver API replica. Needed for explorer extensions.
        API = 3800,
        API_ServerUnreachable = 3801, // Cannot reach the Webserver API.
        API_InvalidResponse = 3802, // Invalid Webserver API response received.
        API_TaskHandler = 3803, // Internal error of the Webserver API task handler.
        API_CreateApiResponseFailed = 3804, // Webserver API response could not be created.

        // No download link present.
        DownloadGettingStartedFailed = 3900,

        DashboardApi = 4000,
        DBAPI_TaskHandler = 4001,

        Widget = 4100,
        WI_PersonalNotAllowed = 4101,

        FolderLink = 4200,
        /// <summary>
        /// New categories should follow on with the next free hundred, 4300.
        /// </summary>
        FOL_PersonalNotAllowed = 4201,

        // Added: names the business layer (065 Pipe, 064) uses.
        BusinessLayer = 7000,
        BP_RESPONSE_CREATION_ERROR, BasePipeMsgXMLParseFailed, ClientSqlMigrationFailed, ConnectionError, GeneralException, PipeError,
        PipeMsgCreationError, PipeMsgResponseCreationError, SEND_PIPE_MSG, SQLUpgradeError, SqlUpgradeFailed, SyncProblemForeachFailed,
        // Added: names the presentation layer (068) uses.
        PresentationLayer = 8000, ACCOUNT_NOT_FOUND, ADDRESSBOOK_ERROR, APINotAvailable, APP_CREATE_ACCOUNT_ERROR,
        APP_CREATE_ACCOUNT_INVALID_FILESERVER_NAME, APP_INVALID_DRIVE_LABEL,
        APP_TEAM_OR_PERSONAL_FILESERVER_REQUIRED, AccessSettings1404, AccountCreationDisabled,
        AccountCreationProhibited, AccountDoesNotExist, AccountsFactoryCouldNotReturnLoggedOnWithHighestPermissions,
        AddAccountResponseError, AddAccountWizardHasNoWorkspacePermissions, AddExistingAccountResponded,
        CSV_IMPORT_FAILED, CSV_PARAMETERS_NOT_SET, CreateAccountResponded, DatabaseOperationFailed,
        EXCEPTION_OCCURED_WHILE_ADDING_ACCOUNT, EXCEPTION_WHILE_OPENING_EMAIL_CERTIFICATE,
        ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, FailedToDownloadGettingStarted, FileSyncRelated,
        GMAIL_CREDENTIALS_NOT_SET, GMAIL_IMPORT_FAILED, GMAIL_LOGIN_FAILED, GMAIL_PARAMETERS_NOT_SET,
        GUI_ADDING_ACCOUNT_FAILED, GUI_ADD_ACCOUNT_INVALID_CREDENTIALS, GUI_ADD_EXISTING_ACCOUNT_FAILED,
        GUI_PASSWORD_NOT_VALID, GuestCancellationNoGuestsSelected, GuiAddingExistingAccountError,
        GuiAddingExistingAccountFailed, GuiError, GuiFailResendConfirmation, GuiFailedResendInvitation,
        INVALID_WORKSPACE_LABEL, LOCAL_DATABASE_INCORRECT, LOCAL_REPLICA_NOT_FOUND, LetItThrow,
        LogonEmailNotConfirmed, LogonInvalidEmail, LogonWorkspaceInviteSent, MISC_EVENT,
        NEED_AT_LEAST_ONE_BOX_SELECTED, NoAccountLoggedOnWithPermissionsForWorkspace,
        NotAuthorisedForDatabaseAction, OUTLOOK_CFI_RETRIEVEING_FAILED, OUTLOOK_CFS_RETRIEVEING_FAILED,
        OUTLOOK_CONSIDERED_UNSAFE, OUTLOOK_EXPRESS_IMPORT_FAILED, OUTLOOK_IMPORT_FAILED,
        OUTLOOK_NS_RETRIEVING_FAILED, OUTLOOK_WEB_ACCESS_ENABLED, PIPE_RESPONSE_ERROR, PipeMessage,
        ResendConfirmationMailResponded, S_005_006_GENERAL_ERROR, SetNotification_PathNeitherFileNorDirectory,
        SyncProblemDirectoryCleanup, SyncProblems, TheftGuardRelated, UNABLE_TO_VALIDATE_LABEL_UNIQUENESS,
        UPGRADE_WORKSPACE_FAILED_NO_PERMISSIONS, UserBehaviourRelated, WORKSPACE_LABEL_NOT_VALIDATED,
        WORKSPACE_TYPE_OFF, WorkspaceAccountNotInvitedToWorkspace, InvalidContactEmail, MustSelectContact, NoError = Success
    } ;
}
