using System;
using SyncLib.DB;

namespace SyncLib.Indexing
{
    /// <summary>
    /// Converts between database event types and watcher event types; the mapping is not symmetric.
    /// </summary>
    public class FilesystemEventTypeConverter
    {
        public static IO.filesystem.Watcher.FilesystemEventType Convert(SyncLib.DB.EventType evnt)
        {
            switch (evnt)
            {
                case DB.EventType.FILE_MODIFIED:
                    return IO.filesystem.Watcher.FilesystemEventType.FILE_MODIFIED;
                case DB.EventType.FILE_CREATED:
                    // The watcher has no separate create type here, so a created file maps to
                    // modified; converting back yields FILE_MODIFIED, not FILE_CREATED.
                    return IO.filesystem.Watcher.FilesystemEventType.FILE_MODIFIED;
                case DB.EventType.FILE_RENAMED:
                    return IO.filesystem.Watcher.FilesystemEventType.FILE_MOVED;
                case DB.EventType.FILE_REMOVED:
                    return IO.filesystem.Watcher.FilesystemEventType.FILE_DELETED;
                default:
                    // Database event types other than the four file types throw.
                    throw new Exception("Could not determine the Event Type of the filesystem event");
            }
        }

        public static SyncLib.DB.EventType Convert(IO.filesystem.Watcher.FilesystemEventType evnt)
        {
            // Events are stored under the names the handlers carry (Local.File.New, DataUpdated, Deleted); they were
            // stored as FILE_MODIFIED/FILE_RENAMED/FILE_REMOVED, which no handler, merge rule or comparer reads, and a
            // new node (New, RenameNew) raised no event. A rename is a delete of the old path and a new one.
            switch (evnt)
            {
                case IO.filesystem.Watcher.FilesystemEventType.New:
                    return DB.EventType.New;
                case IO.filesystem.Watcher.FilesystemEventType.FILE_MODIFIED:
                    return DB.EventType.DataUpdated;
                case IO.filesystem.Watcher.FilesystemEventType.FILE_MOVED:
                    return DB.EventType.New;
                case IO.filesystem.Watcher.FilesystemEventType.FILE_DELETED:
                case IO.filesystem.Watcher.FilesystemEventType.RenameDelete:
                    return DB.EventType.Deleted;
                // Directory events are stored with the file event types, so converting back always
                // yields a file event.
                case IO.filesystem.Watcher.FilesystemEventType.DIRECTORY_RENAMED:
                    return DB.EventType.FILE_RENAMED;
                case IO.filesystem.Watcher.FilesystemEventType.DIRECTORY_DELETED:
                    return DB.EventType.Deleted;
                default:
                    // Watcher types not listed here, such as directory creation or modification if
                    // present, throw instead of being mapped.
                    throw new Exception("Could not determine the Event Type of the filesystem event");
            }
        }
    }
}
