/*
 * Mutable holder for the indexer's current status, read by IndexErrorsComponent when it tags
 * errors.
 */
namespace SyncLib.Indexing
{
    internal class IndexerStatusComponent
    {
        public IndexerStatus Status { get; set; }
    }
}
