/*
 * Sync states; ToSync is zero, and Event.GetSyncStatus returns it for empty text.
 */
namespace SyncLib.DB
{
    public enum SyncStatus
    {
        ToSync = 0,
        Syncing,
        WaitingForSync,
    }
}
