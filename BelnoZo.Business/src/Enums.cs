using System.Collections.Generic;

namespace BelnoZo.Business
{
    /// <summary>
    /// The explicit numbers may be stored, so do not renumber them.
    /// </summary>
    public enum AclState
    {
        Active = 0,
        Inactive = 1,
        Suspended = 2,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Accepted = 100, ActionRequired, Activated, AllowednotCreated, Born, CREATE_FOR_API_CALL, Confirmed,
        Disabled, Imported, Initialising, Invited, LOCAL, Locked, LogoffPermission, NotUpdated, Pending,
        PendingToApply, PendingToDelete, Ready, SHREDDED, ToBeDeleted, UPTODATE, Updated, WAITING_FOR_OWNER,
        ACTIVE = Active, ACCEPTED = Accepted,
        // The ACL ActivateAcls applies (068 AclTask) is the one in use the layer reads as Active; the ACL a new workspace
        // gets (068 WorkspaceTask.CreateFromXml) is the one its setup applies with the new workspace key.
        Applied = Active, Created = PendingToApply
    }

    public enum AvailabilityStatus
    {
        Available,
        Unavailable,
        Unknown,
        InvalidCert,
        Overloaded,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        NotAvailable = Unavailable
    }

    public enum BeginType
    {
        /// <summary>
        /// Tells what kind of file operation is starting for one path.
        /// </summary>
        Delete = 0, Copy = 1, Update = 2,
        // Added: the end of a transfer (legacy SyncJob).
        End = 3
    }

    public enum FileEvent
    {
        ChangedFile,
        ChangedDirectory,
        Deleted,
        NewFile,
        Props,
        Unknown,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        CHANGED = 100, DirectoryDeleted
    }

    public enum FullSyncState
    {
        Required,
        NotRequired,
        Busy,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Scheduled = 100, REQUIRED = Required, Syncing = Busy, IN_PROGRESS = Busy, Normal = NotRequired, NONE = NotRequired,
        NeedNone = NotRequired, NotInProgress = NotRequired, DONE = NotRequired, PERFORMED = NotRequired,
        SCHEDULED = Scheduled
    }

    public enum IgnoreComparisonType
    {
        Pattern = 1,
        CreationDStamp
    }

    /// <summary>
    /// AnyLogonStatus is a query wildcard, not a real account state.
    /// </summary>
    public enum LogonStatus
    {
        LoggedOff,
        LoggingOn,
        LoggedOn,
        /// <summary>
        /// Any of the LogonStatus Enumerations.<br />
        /// Useful, for example, when selecting all logged off accounts
        /// e.g. for query as ToList() representation.
        /// </summary>
        AnyLogonStatus,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Online = 100, NotSet, Unknown, LoginFailed, LOGGED_ON = LoggedOn, loggedOn = LoggedOn, loggedOff = LoggedOff
    }

    public enum ProxyAuthType
    {
        None = 0,
        Basic = 1,
        NTLM = 2
    }

    public enum ProxyType
    {
        AutoDetect = 0,
        HTTP = 1,
        None = 2,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        NO_PROXY = None, NoProxy = None, AUTO_PROXY = HTTP, Static = HTTP
    }

    public enum Service
    {
        All,
        StorageApi,
        ControllerApi,
        STunnel,
        PersistentConnection,
        // Added: the legacy pipe (ServiceMonitorAdapter).
        Pipe,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        API = 100
    }

    public enum SyncResolveType
    {
        /// <summary>
        /// Each conflict choice fits only the conflict kinds noted beside it; the last three are
        /// used only in the dashboard.
        /// </summary>
        DeleteLocal = 0, // For new file, deleted remote conflicts only 
        DeleteRemote = 1, // For new file, deleted local conflicts only
        OverwriteLocal = 2, // For changed file conflicts only 
        OverwriteRemote = 3, // For changed file conflicts only
        Rename = 4, // For changed, new, deleted. Renames conflict file with FileName-Conflict[n].ext
        RenameLocal = 5, // For changed, new, deleted. Renames the local file only (either the remote file remains or is NEW).
        Skip = 6, // Dashboard only
        TempIgnore = 7, // Dashboard only
        Retry = 8 // Dashboard only
    }

    public enum UnisonIgnoreType
    {
        Name,
        Path,
        Regex,
        // Added: the dashboard API's name (DashboardApi).
        NAME = Name,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        OneWay = 100
    }

    public enum UserIgnoreType
    {
        QuickIgnore,
        TempIgnore,
        // Added: an ignore the user made in the dashboard (DashboardApi).
        CUSTOM_IGNORE,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Temporary = TempIgnore
    }

    public enum UserStatus
    {
        Admin,
        Guest,
        Owner,
        Pending
    }

    /// <summary>
    /// ReadOnly is fixed at 0, so ReadWrite is 1 and None is 2.
    /// </summary>
    public enum WorkspaceAccessType
    {
        ReadOnly = 0,
        ReadWrite,
        None,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        FullAccess = 100, Owner, READ = ReadOnly, READ_WRITE = ReadWrite, RW = ReadWrite, WRITE = ReadWrite,
        FULL = FullAccess, OWNER = Owner
    }

    public enum WorkspaceConnectState
    {
        Connected,
        Connecting,
        Disconnected,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Failed = 100, CONNECTED = Connected
    }

    public enum WorkspaceFileState
    {
        None,
        ForReview,
        CheckedOut,
        Final
    }

    /// @brief This struct includes necessary infomation for a sync client to connect to the server.
    public struct SyncClientConnectionInfo
    {
        /// \brief Authenticate error statistics.
        public Dictionary<string, int> AuthRetries;

        /// \brief Account which authenticated with the server.
        public List<string> AuthenticatedAccounts;
    }
}
