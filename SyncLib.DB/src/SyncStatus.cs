namespace SyncLib.DB
{
    /// <summary>
    /// Where an event stands in the sync queue.
    /// </summary>
    public enum SyncStatus
    {
        ToSync,
        Syncing,
        WaitingForSync,
        // Added: members that callers use and no copy of this enum declared.
        BUSY,
        CreatedForUpload,
        Failed,
        Idle,
        NONE,
        None,
        NotProcessed,
        Open,
        PENDING,
        Pending,
        Queued,
        WaitingForIndex,
    }
}
