namespace Sync
{
    /// <summary>
    /// Values are fixed explicitly, so the number of each state stays stable when states are added.
    /// </summary>
    public enum SyncState
    {
        ActionRequired = 0,
        InSync = 1,
        LookingForChanges = 2,
        LowLocalDiskSpace = 3,
        NoAccess = 4,
        NoConnection = 5,
        NotInSync = 6,
        NotPaid = 7,
        Syncing = 8,
        UnableToSync = 9,
        UserActionRequired = 10,
        UserDisconnected = 11,
        QuotaExceeded = 12,

        // Added: the names the business layer (065) gave its own older copy of this enum (the first three name
        // existing states), and the states the presentation layer (068) sets and reads, each its own value so that a
        // state keeps the name it was set by (the shell overlay reads the name).
        SS_SYNCED = InSync, SS_SYNCWARN = NotInSync, failed = UnableToSync,
        WaitingForServer = 13, Scheduled, Sending, Started, fullSync,
        ACTIONCANCELLED, ACTIONREQUIRED, ACTION_REQUIRED, AccessDenied, BUSY, CLIENT_DISCONNECTED, CONNECTED,
        CONNECTING, Conflict, Conflicts, Connected, DELETED, DISCONNECTED, DISCONNECTING, DISK_QUOTA_EXCEEDED,
        DetectingChanges, Disconnected, DisconnectedByTheUser, DisconnectedDueToInvalidCredentials,
        DisconnectedDueToUnavailability, DisconnectedInSafeMode, DiskFull, Error_LocalDiskTooSmall,
        INDEXING_CLIENT_START, INDEXING_COMPLETE, Idle, Indexing, LICENCE_EXPIRED, LOCAL_DISK_QUOTA_EXCEEDED,
        LocalInitialising, NEED_AUTHENTICATION, NOT_IN_SYNC, OUT_OF_DATE, OfflineConnecting, Online, PULLING,
        PausedByUser, Preparing, ProblemAccess, ProblemDangerousDataChanged, ProblemFilterChainBroken,
        ProblemLocalFilesNewerThanRestorePoint, ProblemQuotaExceeded, ProblemRestorePointNeeded, Problems,
        REMOTE_DISK_QUOTA_EXCEEDED, ReadyToConnect, RealTimeSync, Refreshing, SERVER_OK,
        SERVER_STORAGE_QUOTA_EXCEEDED, SERVER_UNREACHABLE, SERVER_WORKSPACE_ACCESS_CHANGED, SHUTTING_DOWN,
        SYNCHRONIZING, SYNCING, SYNC_PAUSED, Scanning, Stopped, SyncPaused, SyncRequested, UNISON_LIST_CHANGES,
        UP_TO_DATE, USERACTIONREQUIRED, USER_ACTION_REQUIRED, UnintendedDisconnection, UserDisconnecting
    }
}
