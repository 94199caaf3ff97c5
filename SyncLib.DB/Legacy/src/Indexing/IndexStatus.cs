/*
 * Indexing progress states; Incomplete is zero and so the default value.
 */
namespace SyncLib.DB.Indexing
{
    public enum IndexStatus
    {
        Incomplete,
        Indexed,
        Indexing
    }

}
