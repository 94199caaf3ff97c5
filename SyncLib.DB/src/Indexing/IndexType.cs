namespace SyncLib.DB.Indexing
{
    /// <summary>
    /// Kind of indexing run
    /// NOTE: Never change the value or order of existing items in this enum
    /// since they are associated with stored values
    /// </summary>
    public enum IndexType
    {
        /// <summary>
        /// Values are stored by their position, so add new entries only at the end.
        /// </summary>
        FullIndex,
        PathIndex,
        FilesystemIndex,
        // Added: members that callers use and no copy of this enum declared.
        Complete = FullIndex, // what 062 ClientVault compares with: the full index the root indexer reports
        Fast = 4,
        FILESYSTEM_INDEX,
        Full,
        FULL_INDEX,
        None,
        Partial,
        path,
        PATH_INDEX,
        Recover,
        Slow,
    }
}
