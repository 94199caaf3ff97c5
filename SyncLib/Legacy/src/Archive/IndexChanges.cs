/*
 * Gathers IndexChange records in a dictionary keyed by relative path, so each path is held once.
 * GetChanges copies the values into a new list, and clear empties the store.
 */
using System.Collections.Generic;
using System.Linq;
using SyncLib.DB;
using SyncLib.Node;
using IO;

namespace SyncLib.Archive
{
    public class IndexChanges : IIndexChanges
    {
        private Dictionary<string, IndexChange> changes = new Dictionary<string, IndexChange>();

        public void AddChange(IndexChange change)
        {
            // A repeated path keeps the first record and overwrites only its EventType. For
            // example, Created and then Deleted for "a/b" leaves one entry, now Deleted, that
            // still has the first record's NodeType and Parent. That first instance is changed in
            // place. A null Path makes ContainsKey throw ArgumentNullException.
            if (changes.ContainsKey(change.Path))
            {
                changes[change.Path].EventType = change.EventType;
                return;
            }
            changes.Add(change.Path, change);
        }

        public List<IndexChange> GetChanges()
        {
            return changes.Select(c => c.Value).ToList();
        }

        public void clear()
        {
            changes.Clear();
        }
    }
}
