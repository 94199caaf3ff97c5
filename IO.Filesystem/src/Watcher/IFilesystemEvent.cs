namespace IO.filesystem.Watcher
{
    using IO.Path;
    using System;

    /// <summary>
    /// Rename and sync-rename members let consumers tell a rename apart from a plain delete and
    /// create.
    /// </summary>
    public enum FilesystemEventType
    {
        DataUpdated,
        Deleted,
        New,
        RenameDelete,
        RenameNew,
        SyncRename,
        // Added: the default of 052 IndexPath.EventType (SyncLib.Client.DB) that no copy declared.
        Other,
        // Added: the names 009 FilesystemIndexer and 057 EventConverter give the watcher's kinds above.
        ChangeAndCreated = New,
        Added = New,
        Changed = DataUpdated,
        Modified = DataUpdated,
        RenamedFromThis = RenameDelete,
        RenamedFrom = RenameDelete,
        RenamedToThis = RenameNew,
        RenamedTo = RenameNew,
        // Added: the older watcher's names 009 FilesystemEventTypeConverter reads the same kinds under.
        FILE_MODIFIED = DataUpdated,
        FILE_DELETED = Deleted,
        FILE_MOVED = RenameNew,
        // Added: further members 009 FilesystemIndexer, FilesystemEventTypeConverter, 048 FilesystemEventPathOptimizer
        // and 057 EventConverter use and no copy declared.
        Renamed = Other + 1,
        Invalidated,
        DIRECTORY_RENAMED,
        DIRECTORY_DELETED,
        FullSync
    }

    public interface IFilesystemEvent
    {
        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        DateTime TimeStamp
        {
            get;
        }

        /// <summary>
        /// Gets or sets the type of the event.
        /// </summary>
        /// <value>The type of the event.</value>
        FilesystemEventType EventType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        IPath Path
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the watcher; the queue passes it on unchanged.
        /// </summary>
        bool IsRenameCandidate
        {
            get; set;
        }
    }
}
