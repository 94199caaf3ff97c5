/*
 * Queues unhandled events in the EventsToHandle table. Create adds events as given without
 * duplicate checks, and ClearUnhandledEvents reads every row into a list before deleting them all
 * with raw SQL, returning that list.
 */
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Repository;

namespace SyncLib.Client.DB
{
    public class UnhandledEventRepository : Repository<UnhandledEvent>, IUnhandledEventRepository
    {
        public UnhandledEventRepository(IBraberiaContext context) : base(context)
        {
        }

        public UnhandledEvent Create(UnhandledEvent @event)
        {
            Add(@event);
            return @event;
        }

        /// <summary>
        /// Returns a new list of the same instances in input order.
        /// </summary>
        public List<UnhandledEvent> Create(List<UnhandledEvent> events)
        {
            List<UnhandledEvent> pathsToIndex = new List<UnhandledEvent>();
            foreach (var pathToIndex in events)
            {
                Add(pathToIndex);
                pathsToIndex.Add(pathToIndex);
            }

            return pathsToIndex;
        }

        public List<UnhandledEvent> ClearUnhandledEvents()
        {
            var unhandledEvents = GetAll().ToList();
            Context.ExecuteSqlCommand("DELETE FROM EventsToHandle");
            return unhandledEvents;
        }
    }
}
