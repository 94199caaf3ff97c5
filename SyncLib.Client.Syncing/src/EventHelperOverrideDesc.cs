/*
 * Carries, as one value, what an event helper override works with: a change callback with its
 * notify switch, database info, and string-keyed event maps for processed, new, updated and
 * deleted events. Copying the struct copies the references, so copies share the same dictionaries.
 */
using System.Collections.Generic;
using SyncLib.DB.Models;
using SyncLib.Client.Replica;
using DB.Data.Connection;

namespace SyncLib.Client.Syncing
{
    public struct EventHelperOverrideDesc
    {
        public EventChanges EventChanged;

        public bool NotifyEventChanges;

        public IDbInfo DbInfo;

        public Dictionary<string, Event> ProcessedEvents;

        public Dictionary<string, Event> NewEvents;

        public Dictionary<string, Event> UpdatedEvents;

        public Dictionary<string, Event> DeletedEvents;

        internal Dictionary<string, EventSyncTypeLink> DbEvents;
    }
}
