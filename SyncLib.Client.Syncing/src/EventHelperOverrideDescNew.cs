/*
 * Same bundle as EventHelperOverrideDesc, minus the database info, and with the map of database
 * events to sync type links made public instead of internal.
 */
using System.Collections.Generic;
using SyncLib.DB.Models;
using SyncLib.Client.Replica;

namespace SyncLib.Client.Syncing
{
    public struct EventHelperOverrideDescNew
    {
        public EventChanges EventChanged;

        public bool NotifyEventChanges;

        public Dictionary<string, Event> ProcessedEvents;

        public Dictionary<string, Event> NewEvents;

        public Dictionary<string, Event> UpdatedEvents;

        public Dictionary<string, Event> DeletedEvents;

        public Dictionary<string, EventSyncTypeLink> DbEvents;
    }
}
