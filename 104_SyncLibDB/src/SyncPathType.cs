namespace SyncLib.DB 
{
    /// <summary>
    /// Which source queued the path, or whether it is a failed retry.
    /// </summary>
    public enum SyncPathType
    {
        FailedPath,
        LocalChange,
        RemoteChange
    }
}
