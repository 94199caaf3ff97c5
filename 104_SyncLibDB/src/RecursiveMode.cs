namespace SyncLib.DB 
{
    /// <summary>
    /// Whether an event also covers the content of a folder.
    /// </summary>
    public enum RecursiveMode
    {
        None,
        Folder,
        RootFolder
    }
}
