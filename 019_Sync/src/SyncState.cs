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
        QuotaExceeded = 12
    }
}
