/*
 * Base class that exposes a sync state; only derived types or same-assembly code can set it.
 */
namespace Sync
{
    public abstract class SyncInfo
    {
        public bool IsSyncing => SyncState == SyncState.Syncing;

        public SyncState SyncState { get; protected internal set; }
    }
}
