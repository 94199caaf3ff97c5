/*
 * Translates filesystem watcher events into replica events, one for one, keeping the input order.
 * Each half of a split rename becomes a plain delete or add flagged as a rename candidate, while a
 * whole rename maps to LocalRename.
 */
using System.Collections.Generic;
using IO.filesystem.Watcher;
using Sync.Replica;
using DB = SyncLib.DB;

namespace SyncLib.FilesystemChanges
{
    public static class EventConverter
    {
        /// <summary>
        /// Enumerates the input once and fills a new list in the same order; an empty input gives
        /// an empty list.
        /// </summary>
        public static List<IReplicaEvent> Convert(IEnumerable<IFilesystemEvent> pFilesystemEvents)
        {
            List<IReplicaEvent> lReplicaEvents = new List<IReplicaEvent>();
            foreach (var fsEvent in pFilesystemEvents)
            {
                lReplicaEvents.Add(Convert(fsEvent));
            }
            return lReplicaEvents;
        }

        public static IReplicaEvent Convert(IFilesystemEvent pFilesystemEvent)
        {
            bool renameCandidate = false;
            // A type matched by no case below keeps this LocalDelete default and no rename flag.
            DB.ReplicaEventType eventType = DB.ReplicaEventType.LocalDelete;
            switch (pFilesystemEvent.EventType)
            {
                case FilesystemEventType.Added:
                    eventType = DB.ReplicaEventType.LocalAdd;
                    break;
                case FilesystemEventType.Modified:
                    eventType = DB.ReplicaEventType.LocalUpdate;
                    break;
                case FilesystemEventType.Deleted:
                    eventType = DB.ReplicaEventType.LocalDelete;
                    break;
                case FilesystemEventType.Renamed:
                    eventType = DB.ReplicaEventType.LocalRename;
                    break;
                // The old-path half of a rename is reported as a delete of that path, marked so it
                // can be told apart from a real delete.
                case FilesystemEventType.RenamedFrom:
                    eventType = DB.ReplicaEventType.LocalDelete;
                    renameCandidate = true;
                    break;
                // The new-path half of a rename is reported as an add of that path, carrying the
                // same rename-candidate mark.
                case FilesystemEventType.RenamedTo:
                    eventType = DB.ReplicaEventType.LocalAdd;
                    renameCandidate = true;
                    break;
            }

            // The replica event takes both the root and the absolute path from the filesystem
            // event's path.
            return new ReplicaEvent(
                pFilesystemEvent.Path.Root,
                pFilesystemEvent.Path.Absolute,
                eventType
            )
            { IsRenameCandidate = renameCandidate };
        }
    }
}
