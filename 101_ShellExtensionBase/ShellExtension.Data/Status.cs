namespace ShellExtension.Data
{
    /// <summary>
    /// Status of a workspace or path in shell.db, stored as its int value; lookups that rank
    /// statuses take the highest value. The first members carry the names and order of
    /// Shell.Overlay.Overlay, which 066 writes by name; the rest are the names the overlays, the
    /// context menus and the macOS shell task use.
    /// </summary>
    public enum Status
    {
        None,
        NotInSync,
        UserDisconnected,
        NoConnection,
        NoAccess,
        QuotaExceeded,
        NotPaid,
        LookingForChanges,
        LowLocalDiskSpace,
        UnableToSync,
        ActionRequired,
        UserActionRequired,
        Disconnected,
        Error,
        Ignored,
        InSync,
        Locked,
        Syncing,
        Warning,
        SyncPaused,
        WAITING_FOR_SYNC,
        LOCKED,
        uptodate,
        offlineEmpty,
        offlineNonEmpty,
        OnServerNewerConflict,
        OnServerIgnore,
        MountedOffline,
        NotConnected,
        Unknown,
        Pending,
        PendingSync,
        Ignore,
        SyncError,
        Licenses,
        Pause,
        Refreshing,
        SyncProblems,
        Connecting,
    }
}
