/*
 * Describes a path queued for indexing by its relative path. The constructor chosen sets Action: a
 * plain path index by default, a full index for a full sync event, or an event index that also
 * carries the filesystem event type and rename flag.
 */
using System;
using DB.Models;
using SyncLib.DB;
using IO;
using IO.Path;
using IO.filesystem.Watcher;

namespace SyncLib.Client.DB
{
    public class IndexPath : Entity
    {
        public string Path { get; set; }
        public IndexPathType Action { get; set; } = IndexPathType.PathIndex;
        public NodeType NodeType { get; set; } = NodeType.File;
        public FilesystemEventType EventType { get; set; } = FilesystemEventType.Other;
        public bool IsRenameCandidate { get; set; }
        public SyncPathType SyncPathType { get; set; } = SyncPathType.LocalFile;

        public IndexPath() {}
        public IndexPath(IPath path)
        {
            Path = path.Relative;
        }
        public IndexPath(IPath path, bool isFullSyncEvent)
        {
            Path = path.Relative;

            // When false, Action keeps its PathIndex default.
            if (isFullSyncEvent)
            {
                Action = IndexPathType.FullIndex;
            }
        }

        public IndexPath(IPath path, FilesystemEventType eventTyep, bool isRenameCandidate)
        {
            Path = path.Relative;
            Action = IndexPathType.EventIndex;
            EventType = eventTyep;
            IsRenameCandidate = isRenameCandidate;
        }

    }
}
