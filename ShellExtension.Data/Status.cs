namespace ShellExtension.Data
{
    /// <summary>
    /// Status of a workspace or path in shell.db, stored as its int value; lookups that rank
    /// statuses take the highest value. The first members carry the names and order of
    /// Shell.Overlay.Overlay, which 066 writes by name, and that the overlays and menus ask for; the
    /// rest are the names only the extensions or the macOS shell task use.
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
        OnServerNewerConflict,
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
