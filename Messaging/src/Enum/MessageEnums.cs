/*
 * Enumerations carried by messages: wire format, message name, message kind and response status
 * codes, some of them with several names for one value.
 */
namespace Messaging.Enum
{
    public enum MessageFormat
    {
        /// <summary>
        /// SyncClient.Send sets this format on outgoing messages once ConnectionInfo is set.
        /// </summary>
        Json = 1,

        JsonDepricated = 3
    }

    public enum MessageName
    {
        /// <summary>
        /// Values are explicit and not contiguous; casting an unlisted number still yields a
        /// MessageName value that has no name.
        /// </summary>
        ACK = 1,
        Auth = 2,
        Ping = 3,
        Pong = 4,
        WorkspaceUpdated = 5,
        LogStatus = 6,
        Logout = 8,
        GetNewEvents = 16,
        Delete = 17,
        EventHandled = 18,
        GetChildNodes = 21,
        UpdateNode = 24,
        Info = 33,
        Subscribe = 36,
        Event = 37,
        FileDataRequest = 39,
        SyncRequest = 40,
        SyncReport = 53,
        GetNodes = 66,
        GetFileHash = 67,
        GetLocks = 69,
        GetLock = 70,
        Echo = 73,
        SetGetEventsConfirmation = 80,
        FileResumeAllowed = 83,
        GetDownloadUrl = 84,
        Error = 255
    }

    public enum MessageType
    {
        Notification = 1,
        Request = 2,
        Response = 3,
        Event = 4,
        Subscribe = 5,
        UnSubscribe = 6
    }

    /// <summary>
    /// Request in SyncClient treats any status other than Success as a failure and throws a
    /// SyncException carrying it.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// Zero is also default(ResponseCode), so a Status that was never set reads as Success.
        /// </summary>
        Success = 0, //OK
        Error = 1, //FAIL
        UnAuthorized = 2, //ACCESS DENIED
        SyncNotFound = 3, //SYNC NOT FOUND
        FileNotFound = 4, //FILE NOT FOUND
        QuotaExceeded = 5, //USER QUOTA EXCEEDED
        Stolen = 6, //MACHINE STOLEN
        WorkspaceNotFound = 7, //BACKUP NOT FOUND
        AuthenticationFailed = 8, //AUTHENTICATION FAILED
        DirectoryNotEmpty = 9, //CHILDNODE CANNOT BE DELETED
        VirusFound = 10, //VIRUS FOUND
        VirusScanningError = 11, //VIRUS SCANNING ERROR
        FileContentDifferent = 12, //DIFFERENT FILE CONTENTS
        DirectoryNotFound = 13, //DIRECTORY NOT FOUND
        TempFileCouldNotBeDeleted = 14,
        TimeOut = 15,
        Disconnect = 16,
        Cancelled = 17,
        LocalAccessDenied = 18,
        InvalidCharacters = 19,
        Locked = 20,
        IncompatibleCaseSensitivity = 21,
        NodeNotFound = 22,
        ParentNotFound = 23,
        IncorrectNodeType = 24,
        ArchiveAddOrUpdateFailed = 25,
        RefusedDeniedPath = 26,
        RefusedLimited = 27,
        VerificationFailed = 28,
        IOError = 29,

        // Older names its callers (027, 032, 039, 048, 060, 068) still use for the same codes.
        OK = Success, Ok = Success, FAIL = Error, General = Error, REFUSED_DENIED = UnAuthorized,
        /// <summary>
        /// Aliases share their target's value, so OK == Success and CANCEL == Cancelled. A switch
        /// cannot have separate case labels for them, and ToString on such a value may return any
        /// of its names.
        /// </summary>
        REFUSED_DENIED_PATH = RefusedDeniedPath, REFUSED_LIMITED = RefusedLimited, CANCEL = Cancelled,
        RSYNC_CANCELLED = Cancelled, FILE_NOT_FOUND = FileNotFound, NODE_NOT_FOUND_IN_ARCHIVE = NodeNotFound,
        NODE_NOT_FOUND_IN_REMOTE_REPLICA = NodeNotFound, ArchiveUnknownFileNode = NodeNotFound,
        ArchiveNodeDoesNotExistError = NodeNotFound, NODE_NOT_READABLE = LocalAccessDenied,
        FileAccessDenied = LocalAccessDenied, FILE_SIZE_NOT_EQUAL = FileContentDifferent,
        CONTAINS_INVALID_CHARACTER = InvalidCharacters, FILE_TRANSFER_VERIFICATION_FAILED = VerificationFailed,
        VerifyFail = VerificationFailed, TEMP_FILE_NOT_DELETABLE = TempFileCouldNotBeDeleted, IO_ERROR = IOError,
        FileIOError = IOError, VersionmismatchParentDirectoryNotEmpty = DirectoryNotEmpty,

        // Added: names 007 (SyncLib.Client.Syncing) uses. Where a name means a code above it is that code;
        // the rest are codes of their own.
        Error_DirectoryNotEmpty = DirectoryNotEmpty, Error_InfectedFile = VirusFound, Error_Permissions = UnAuthorized,
        Error_WrongFileName = InvalidCharacters, Error_UnsuccessfulAuthentication = AuthenticationFailed,
        Error_SyncCancelled = Cancelled, Error_InUse = Locked, Error_IncompatibleCaseSensitivity = IncompatibleCaseSensitivity,
        Error_AccountStorageQuotaExceededLocally = QuotaExceeded, SynchronizationConflictTargetLocked = Locked,
        FileLocked = Locked, NoSuchFile = FileNotFound, NotAFile = IncorrectNodeType, AccessDenied = UnAuthorized,
        Forbidden = RefusedDeniedPath, Offline = Disconnect,
        /// <summary>
        /// From Aborted on, each member gets a new code, 30 to 45, distinct from every other.
        /// </summary>
        Aborted = 30, Error_PathNotFoundLocalOrRemote = 31, Error_SyncRevert = 32, Error_InProgress = 33,
        Error_UnknownServerError = 34, Error_NoCompareId = 35, Error_OutOfOrderEvent = 36, Error_UnknownCompareState = 37,
        Successfull_NodesDontMatchAndDestinationNewer = 38, Successfull_SyncDone = 39, FileTooBig = 40, DestinationFull = 41,
        NotKnownRootStage = 42, NotAvailableStage = 43, NoFilename = 44, PathTooLong = 45,
        // Names the business layer's sync job (065 NewSyncJob, WorkspaceSubscriptionManager) handles.
        Sucess = Success, Conflict = 46, NotFound = 47, Unauthorized = 48, ItemLocked = 49, NoConnection = 50, PathIsNewer = 51,
        /// <summary>
        /// Conflict through BadGateway take new codes 46 to 53. Identifiers are case-sensitive, so
        /// Unauthorized (48) is a separate code from UnAuthorized (2).
        /// </summary>
        SubTreeException = 52, BadGateway = 53,
    }
}
