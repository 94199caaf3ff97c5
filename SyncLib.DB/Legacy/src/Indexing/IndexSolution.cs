/*
 * Resolution choices stored on an Index record, numbered from zero in order.
 */
namespace SyncLib.DB.Indexing
{
    public enum IndexSolution
    {
        Retry,
        RemoveLocal,
        Ignore,
        Resolved,
        UserAction,
        Index
    }
}
