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
        Indexing
    }
}
