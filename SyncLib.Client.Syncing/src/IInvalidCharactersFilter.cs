/*
 * Splits compared events into those kept and those filtered out, with a separate list of paths the
 * filter matched that have no event.
 */
using System.Collections.Generic;
using IO.Path;

namespace SyncLib.Client.Syncing
{
    public struct EventFilterResult
    {
        public List<ICompareEvent> RemainingEvents;
        public List<ICompareEvent> FilteredEvents;
        public List<IPath> FilterResultsWithoutEvent;
    }

    public interface IInvalidCharactersFilter
    {
        EventFilterResult Filter(IEnumerable<ICompareEvent> events);
    }
}
