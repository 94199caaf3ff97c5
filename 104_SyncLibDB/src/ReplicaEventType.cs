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
        SyncRename
    }
}
