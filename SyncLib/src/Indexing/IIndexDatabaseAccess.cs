/*
 * Declares internal access to stored index state: a settable updating flag, whether an index
 * exists, reading and writing the IndexStatus, and invalidation.
 */
using SyncLib.DB.Indexing;

namespace SyncLib.Indexing
{
    internal interface IIndexDatabaseAccess
    {
        bool IsUpdating { get; set; }

        bool IsIndexed();

        IndexStatus GetIndexStatus();
        bool SetIndexStatus(IndexStatus pIndexStatus);

        bool InvalidateIndex();
    }
}
