/*
 * Collects IndexChange records in a dictionary keyed by relative path, so each path has at most
 * one entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sync.Archive
{
    public class IndexChanges : IIndexChanges
    {
        private Dictionary<string, IndexChange> changes = new Dictionary<string, IndexChange>();
        public void AddChange(IndexChange change)
        {
            // A repeated path keeps the first record and copies in only the new EventType. For
            // example, a Create then a Delete for the same path leave one entry whose EventType is
            // Delete.
            if (changes.ContainsKey(change.Path))
            {
                changes[change.Path].EventType = change.EventType;
            }
            else
            {
                changes.Add(change.Path, change);
            }
        }

        public List<IndexChange> GetChanges()
        {
            // Builds a new list on each call, but the IndexChange objects in it are the same
            // instances held in the dictionary.
            return changes.Select(c => c.Value).ToList();
        }

        public void clear()
        {
            changes.Clear();
        }
    }
}
