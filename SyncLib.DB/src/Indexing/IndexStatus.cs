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
        IsComplete,
        Running,
        ShowStoppedIndexingError,
        // The names first-commit readers use for the states the indexers write: not indexed (065 NewSyncJob, 062
        // ClientVault; 068 WorkspaceTask resets an interrupted index to it), running (068 WorkspaceTask).
        NoIndex = Incomplete, None = Incomplete, Ready = Incomplete, InProgress = Indexing,
    }
}
