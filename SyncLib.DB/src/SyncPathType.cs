namespace SyncLib.DB 
{
    /// <summary>
    /// Which source queued the path, or whether it is a failed retry.
    /// </summary>
    public enum SyncPathType
    {
        FailedPath,
        LocalChange,
        RemoteChange,
        // Added: members that callers use and no copy of this enum declared.
        AbsoluteLocal,
        CHILD,
        CONFLICT_LOCAL,
        CONFLICT_REMOTE,
        COOKIE,
        Directory,
        Failed,
        FILE,
        File,
        Folder,
        IGNORE,
        Light,
        LOCAL,
        Local,
        LocalFile,
        LocalToRemote,
        Model,
        Path,
        Recursive,
        REMOTE,
        Remote,
        RemoteToLocal,
        Root,
        Storage,
        Alter,
    }
}
