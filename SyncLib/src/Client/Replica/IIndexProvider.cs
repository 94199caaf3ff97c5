namespace SyncLib.Client.Replica
{
    /// <summary>
    /// Reports the state of the local file index. Callers can check whether the index has been
    /// built, whether an update is running, or reset it before rebuilding.
    /// </summary>
    public interface IIndexProvider
    {
        /// <summary>
        /// Gives the detailed index state, as opposed to the plain yes or no answers from IsIndexed
        /// and IsUpdating.
        /// </summary>
        SyncLib.DB.Indexing.IndexStatus GetIndexStatus();

        /// <summary>
        /// True while an index update is in progress.
        /// </summary>
        bool IsUpdating { get; }

        /// <summary>
        /// True once the index has been built.
        /// </summary>
        bool IsIndexed();

        /// <summary>
        /// Returns false if the reset could not be done.
        /// </summary>
        bool ResetIndex();

        /// <summary>
        /// Adds new items to the database from changes to the file system
        /// </summary>
        bool IndexFilesystemEvents(System.Collections.Generic.IEnumerable<IO.filesystem.Watcher.IFilesystemEvent> events);
    }
}
