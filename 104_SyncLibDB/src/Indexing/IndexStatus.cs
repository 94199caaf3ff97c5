namespace SyncLib.DB.Indexing
{
    /// <summary>
    /// State of the index of this entry
    /// </summary>
    public enum IndexStatus
    {
        /// <summary>
        /// Incomplete is the default value.
        /// </summary>
        Incomplete,
        Indexed,
        Indexing,
        // Added: members that callers use and no copy of this enum declared.
        complete,
        FULLY_INDEXED,
        incomplete,
        InProgress,
        IsComplete,
        NoIndex,
        None,
        Ready,
        Running,
        ShowStoppedIndexingError,
    }
}
