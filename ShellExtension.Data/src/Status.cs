namespace ShellExtension.Data
{
    /// <summary>
    /// Status of a workspace or path in shell.db, stored as its number. The names up to Syncing, in this order, are
    /// those of the client's Shell.Overlay.Overlay: the client writes a status by that name, and the lookups rank
    /// the stored numbers (a higher one wins). The names after it are read by the extensions only.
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
        OnServerNewerConflict
    }
}
