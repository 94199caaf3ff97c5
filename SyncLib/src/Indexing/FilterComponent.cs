/*
 * Declares an empty class with only a constructor.
 */
using Sync.Replica;
using SyncLib.Client.Replica;
using Sync.Node;

namespace SyncLib.Indexing
{
    public class FilterComponent
    {
        public FilterComponent()
        {
        }
    }
}
