namespace Sync
{
    /// <summary>
    /// Whether a sync covers a whole workspace or a single path.
    /// </summary>
    public enum SyncType
    {
        FullSync,
        PathSync,
        // Added: names the business layer uses (065 NewSyncJob, SyncRequestApiResponse, legacy SyncJob).
        PathsSync = PathSync,
        Delta = PathSync,
        Verification,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        FULL = FullSync, NEWER = PathSync
    }
}
