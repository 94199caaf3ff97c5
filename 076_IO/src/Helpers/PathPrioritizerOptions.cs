namespace IO.Helpers
{
    /// <summary>
    /// Selects how RelativePathPrioritizer treats a path; None entries are left out.
    /// </summary>
    public enum PathPrioritizerOptions
    {
        None,
        Folder,
        RootFolder
    }
}
