/*
 * Splits compare events by whether their paths pass PathHelper.IsSafePath, and safe events go
 * straight to RemainingEvents. Unsafe ones are keyed by IPath, then grouped by whether the parent
 * path is unsafe too. Those with an unsafe parent are cut back through GetPathWithInvalidChar and
 * deduplicated, while the rest keep their own path. Each resulting path lands in FilteredEvents
 * when an unsafe event has that exact path, and otherwise in FilterResultsWithoutEvent.
 */
using IO.Path;
using IO.Helpers;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using LibEvent = SyncLib.DB.Models.Event;

namespace SyncLib.Client.Syncing
{
    public class InvalidCharactersFilter : IInvalidCharactersFilter
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(InvalidCharactersFilter));

        private IPathFactory factory;
        public InvalidCharactersFilter(IPathFactory factory)
        {
            this.factory = factory;
        }
        public EventFilterResult Filter(IEnumerable<ICompareEvent> events)
        {
            var filteredEvents = new EventFilterResult()
            {
                RemainingEvents = new List<ICompareEvent>(),
                FilteredEvents = new List<ICompareEvent>(),
                FilterResultsWithoutEvent = new List<IPath>()
            };
            var evntsWithInvalidChars = new Dictionary<IPath, ICompareEvent>();
            var pathWithInvalidParent = new Dictionary<IPath, ICompareEvent>();
            var pathWithValidParent = new List<IPath>();

            foreach (var  evnt in events)
            {
                if (FilterInvalidChar(evnt.Event.Path))
                {
                    // When the factory throws, or Add meets a path already keyed, the exception is
                    // swallowed and the event appears in no output list.
                    try
                    {
                        var path = factory.CreateFromRelativePath(evnt.Event.Path);
                        evntsWithInvalidChars.Add(path, evnt);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                else
                {
                    filteredEvents.RemainingEvents.Add(evnt);
                }
            }
            foreach (var item in evntsWithInvalidChars)
            {
                var parent = item.Key.Parent;
                // A null or empty parent counts as valid, so top-level entries keep their own
                // path.
                if (parent != null &&!string.IsNullOrEmpty(parent.Relative) && FilterInvalidChar(parent.Relative))
                {
                    pathWithInvalidParent.Add(item.Key, item.Value);
                }
                else
                {
                    pathWithValidParent.Add(item.Key);
                }
            }
            // Several children under the same unsafe parent can reduce to one cut path, which
            // Distinct keeps once; null results from failed cuts are dropped.
            var ioPaths = pathWithInvalidParent
                .Select(ic => GetPathWithInvalidChar(ic.Key.Relative))
                .Where(k => k != null).Distinct()
                .ToList();
            
            // The counts also differ when Distinct merges paths, so the warning does not always
            // mean a cut failed.
            if(ioPaths.Count != pathWithInvalidParent.Count)
            {
                log?.Warn("Invalid char filter tried to get invalid path part from detected file(s)/folder(s) but was null, empty, or did not cointain invalid chars");
            }
            ioPaths.AddRange(pathWithValidParent);


            // Matching uses the dictionary's key equality for IPath; a cut path matches an event
            // only if some unsafe event had exactly that path.
            foreach (var item in ioPaths.Distinct().ToList())
            {
                if (evntsWithInvalidChars.ContainsKey(item))
                {
                    filteredEvents.FilteredEvents.Add(evntsWithInvalidChars[item]);
                }
                else
                {
                    filteredEvents.FilterResultsWithoutEvent.Add(item);
                }
            }

            return filteredEvents;
        }


        private bool FilterInvalidChar(string path)
        {
            return !PathHelper.IsSafePath(path);
        }

        /// <summary>
        /// Returns a cutted IPath up to the point where the invalid char exists. Example: 
        /// Imagine a file is named outer/inner/qmet. Path, which contains invalid char however, is outer/inner/qmet? (? being the invalid char).
        /// Then we return the IPath representing outer/inner.
        /// </summary>
        private IPath GetPathWithInvalidChar(string relativePath)
        {
            try
            {
                return factory.CreateFromRelativePath(PathHelper.GetPathWithInvalidChar(relativePath));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
