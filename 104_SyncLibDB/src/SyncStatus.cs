namespace SyncLib.DB
{
    /// <summary>
    /// Where an event stands in the sync queue.
    /// </summary>
    public enum SyncStatus
    {
        ToSync,
        Syncing,
        WaitingForSync
    }
}
