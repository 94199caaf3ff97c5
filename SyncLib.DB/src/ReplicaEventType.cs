namespace SyncLib.DB 
{
    /// <summary>
    /// Kinds of replica change; it has a SyncRename entry, which EventType does not.
    /// </summary>
    public enum ReplicaEventType
    {
        DataUpdated,
        Deleted,
        New,
        SyncRename,
        // Added: members that callers use and no copy of this enum declared.
        PropertiesUpdated,
        CHANGED,
        CREATED,
        DELETED,
        FullSync,
        Inaccessible,
        LocalAdd,
        LocalDelete,
        LocalRename,
        LocalUpdate,
    }
}
