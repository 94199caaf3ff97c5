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
        FilesystemIndex
    }
}
