/*
 * Declares a collector of IndexChange records that can be added, read back as a list and cleared.
 */
using System.Collections.Generic;
using IO;

namespace SyncLib.Archive
{
    public interface IIndexChanges
    {
        void AddChange(IndexChange change);

        List<IndexChange> GetChanges();

        void clear();
    }
}
