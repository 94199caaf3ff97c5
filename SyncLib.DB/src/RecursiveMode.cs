namespace SyncLib.DB 
{
    /// <summary>
    /// Whether an event also covers the content of a folder.
    /// </summary>
    public enum RecursiveMode
    {
        None,
        Folder,
        RootFolder,
        // Added: members that callers use and no copy of this enum declared.
        AddAndDelete,
        ForwardRecursive,
        NotRecursive,
        OnlyRecursive,
        RECURSIVE,
        Recursive,
    }
}
