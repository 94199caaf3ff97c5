namespace SyncLib.DB.Indexing
{
    /// <summary>
    /// Reason why the current entry needs indexing
    /// </summary>
    public enum IndexReason
    {
        /// <summary>
        /// An entry is either new to the index or being retried after an error.
        /// </summary>
        ToIndex,
        IndexError,
        // Added: members that callers use and no copy of this enum declared.
        ChangesSaved,
        ERROR,
        Error,
        NODE,
        TODO,
    }
}
