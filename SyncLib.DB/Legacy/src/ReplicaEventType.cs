/*
 * Replica change kinds numbered from zero, unlike EventType, which starts at one.
 */
namespace SyncLib.DB
{
    public enum ReplicaEventType
    {
        DataUpdated,
        Deleted,
        New,
        SyncRename,
        PropertiesUpdated
    }

}
