/*
 * Publishes replica event changes through two static events shared by every instance, so any
 * EventChanges object can raise them to all subscribers.
 */
using SyncLib.DB.Models;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;
    public class EventChanges
    {
        public static event EventsChanged EventsUpdated;
        public static event EventsChanged EventsDeleted;

        public delegate void EventsChanged(string workspaceName, List<Event> pEvents);

        public void InvokeEventsUpdated(string workspaceName, List<Event> events)
        {
            EventsUpdated?.Invoke(workspaceName, events);
        }

        /// <summary>
        /// Raises nothing when the list is null or holds only nulls; otherwise subscribers get a
        /// new list with the null entries removed.
        /// </summary>
        public void InvokeEventsDeleted(string workspaceName, List<Event> pEvents)
        {
            if (pEvents != null)
            {
                if (pEvents.Any(e => e != null))
                {
                    EventsDeleted?.Invoke(workspaceName, pEvents.Where(e => e != null).ToList());
                }
            }
        }
    }
}
