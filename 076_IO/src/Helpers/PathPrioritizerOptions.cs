namespace IO.Helpers
{
    /// <summary>
    /// Selects how RelativePathPrioritizer treats a path; None entries are left out.
    /// </summary>
    public enum PathPrioritizerOptions
    {
        None,
        Folder,
        RootFolder,
        // The name the business layer (065 NewSyncJob) uses for a folder kept recursively.
        Recursive = Folder
    }
}
