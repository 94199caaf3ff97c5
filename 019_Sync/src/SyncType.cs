namespace Sync
{
    /// <summary>
    /// Whether a sync covers a whole workspace or a single path.
    /// </summary>
    public enum SyncType
    {
        FullSync,
        PathSync
    }
}
