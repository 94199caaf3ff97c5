/*
 * Event kinds numbered from one, so zero matches no named member.
 */
namespace SyncLib.DB
{
    public enum EventType
    {
        Conflict = 1,
        DataUpdated,
        Deleted,
        New,
        PropertiesUpdated,
        FailedPath
    }
}
