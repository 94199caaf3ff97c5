namespace SyncLib.Client.Replica
{
    using System;
    using System.Collections.Generic;

    using SyncLib.DB;

    using SyncLib.DB.Models;

    /// <summary>
    /// Event sync type link.
    /// </summary>
    public class EventSyncTypeLink
    {
        private Dictionary<SyncPathType, Event> events = new Dictionary<SyncPathType, Event>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncLib.Client.Replica.EventSyncTypeLink"/> class.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="evnt">Evnt.</param>
        public EventSyncTypeLink(SyncPathType type, Event evnt)
        {
            this.Add(type, evnt);
        }

        /// <summary>
        /// Add the specified type and evnt.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="evnt">Evnt.</param>
        public void Add(SyncPathType type, Event evnt)
        {
            // A repeated type overwrites the earlier event instead of throwing.
            if (!this.events.ContainsKey(type))
            {
                this.events.Add(type, evnt);
            }
            else
            {
                this.events[type] = evnt;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SyncLib.Client.Replica.EventSyncTypeLink"/> at the specified type.
        /// </summary>
        /// <param name="type">Type.</param>
        public Event this[SyncPathType type]
        {
            get
            {
                // A missing type gives null rather than KeyNotFoundException, which
                // OverrideEventIfRequired relies on when it falls back to memory.
                if (!this.events.ContainsKey(type))
                {
                    return null;
                }

                return this.events[type];
            }
            set
            {
                this.Add(type, value);
            }
        }

        /// <summary>
        /// Containses for key.
        /// </summary>
        /// <returns><c>true</c>, if for key was containsed, <c>false</c> otherwise.</returns>
        /// <param name="type">Type.</param>
        public bool ContainsForKey(SyncPathType type)
        {
            return this.events.ContainsKey(type);
        }
    }
}
