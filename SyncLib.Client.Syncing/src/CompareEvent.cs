/*
 * Wraps a database Event with its comparison outcome: conflict details, negotiate and force flags,
 * and a case-sensitivity flag. IsConflict is derived from ConflictTypes and is true only when
 * ConflictTypes is non-null. Every setter of ConflictTypes recomputes it, and ResolveConflict
 * clears both together.
 */
using System;
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    using Event = SyncLib.DB.Models.Event;
    public class CompareEvent : ICompareEvent
    {
        public Event Event { get; private set; }
        public Boolean IsConflict { get; private set; }
        public Boolean Negotiate { get; private set; }
        public Boolean Force { get; set; }
        public EventConflict ConflictTypes { get; private set; }
        public bool IncompatibleCaseSensitivity { get; private set; }
        /// <summary>
        /// No conflict data is given, so IsConflict keeps its default of false.
        /// </summary>
        public CompareEvent(Event evnt)
        {
            this.Event = evnt;
            this.ConflictTypes = null;
            this.Negotiate = false;
        }

        public CompareEvent(Event evnt, EventConflict conflictTypes, Boolean negotiate)
        {
            this.Event = evnt;
            this.Negotiate = negotiate;
            this.ConflictTypes = conflictTypes;
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        /// <summary>
        /// Copies negotiate and conflict data from a prior comparison result, recomputing
        /// IsConflict from them rather than copying it.
        /// </summary>
        public CompareEvent(Event evnt, ICompareInfo compareInfo)
        {
            this.Event = evnt;
            this.Negotiate = compareInfo.Negotiate;
            this.ConflictTypes = compareInfo.ConflictTypes;
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        public void SetConflict(Event local, Event remote)
        {
            ConflictTypes = new EventConflict(local, remote);
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        public void SetConflict(EventConflict conflictTypes)
        {
            this.ConflictTypes = conflictTypes;
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        public void ResolveConflict()
        {
            this.IsConflict = false;
            this.ConflictTypes = null;
        }

        /// <summary>
        /// One-way flag: nothing in this type resets it once set.
        /// </summary>
        public void SetIncompatibleCaseSensitivity()
        {
            this.IncompatibleCaseSensitivity = true;
        }

        public override String ToString()
        {
            // Renders sync type, event type, node type and path, each in its own brackets.
            return string.Format("[{0}][{1}][{2}][{3}]", this.Event.SyncType, this.Event.EventType, this.Event.NodeType, this.Event.Path);
        }
    }
}
