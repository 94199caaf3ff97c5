/*
 * Collects the outcome of an override decision: the event to add, the pending event to drop, and
 * the pending event that was updated. It also records whether the pending event came from memory
 * rather than the database. The Add methods return the same instance, so callers can chain them.
 */
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public class EventHelperOverrideResult
    {
        public EventHelperOverrideResult()
        {
            Reset();
        }

        /// <summary>
        /// Stays true unless setMemoryEvent is called, which happens when the match was found in
        /// the processed set.
        /// </summary>
        public bool IsDatabaseEvent { get; private set; } = true;

        public Event New { get; private set; }
        public Event Deleted { get; private set; }
        public Event Updated { get; private set; }
        public bool NothingToDo { get; private set; } = true;

        private void Reset()
        {
            New = null;
            Deleted = null;
            Updated = null;
            NothingToDo = true;
        }

        /// <summary>
        /// NothingToDo starts true and only the Add methods clear it, so a fresh result returned
        /// here still reports true.
        /// </summary>
        public EventHelperOverrideResult SetNothingToDo()
        {
            return this;
        }

        public EventHelperOverrideResult AddNew(Event evnt)
        {
            NothingToDo = false;
            New = evnt;
            return this;
        }

        public EventHelperOverrideResult AddDeleted(Event evnt)
        {
            NothingToDo = false;
            Deleted = evnt;
            return this;
        }

        public EventHelperOverrideResult AddUpdated(Event evnt)
        {
            NothingToDo = false;
            Updated = evnt;
            return this;
        }

        public void setMemoryEvent()
        {
            IsDatabaseEvent = false;
        }

        /// <summary>
        /// Priority is New, then Deleted, then Updated. A result with both Deleted and New set
        /// returns New, and an empty result returns null.
        /// </summary>
        public Event GetProcessedEvent()
        {
            if (New != null) return New;
            if (Deleted != null) return Deleted;
            if (Updated != null) return Updated;
            return null;
        }
    }
}
