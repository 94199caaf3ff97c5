/*
 * Contract for collecting index changes, reading them back as a list, and emptying the collection.
 */
namespace Sync.Archive
{
    public interface IIndexChanges
    {
        void AddChange(IndexChange change);

        System.Collections.Generic.List<IndexChange> GetChanges();

        void clear();
    }
}
