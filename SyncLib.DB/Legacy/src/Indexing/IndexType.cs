/*
 * Index kinds held in Index.IndexType; FullIndex is the zero default.
 */
namespace SyncLib.DB.Indexing
{
    public enum IndexType
    {
        FullIndex,
        PathIndex,
        FilesystemIndex
    }
}
