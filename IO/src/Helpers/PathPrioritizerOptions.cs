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
        Recursive = Folder,
        // Added: the names 007 ReplicaComparer gives the two recursive modes (only recursive: the outermost folder
        // is kept; add-and-delete: the top-level folder).
        KeepFirstPath = Folder,
        KeepLongestPath = RootFolder
    }
}
