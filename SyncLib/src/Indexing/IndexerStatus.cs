/*
 * Lists what an indexer is doing: nothing, or running a full, path or filesystem index.
 */
namespace SyncLib.Indexing
{
    public enum IndexerStatus
    {
        NotIndexing,
        FullIndex,
        PathIndex,
        FilesystemIndex
    }
}
