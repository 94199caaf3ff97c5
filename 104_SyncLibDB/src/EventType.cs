namespace SyncLib.DB 
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 is no defined event.
    /// </summary>
    public enum EventType
    {
        Conflict = 1,
        DataUpdated,
        Deleted,
        New,
        PropertiesUpdated,
        FailedPath,
    }
}
