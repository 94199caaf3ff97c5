/*
 * Extends ISyncHandler with processed, remaining and total data sizes as longs. It adds
 * OnSyncDataProcessed, which takes an upload or download direction and an amount.
 */
namespace SyncLib.Syncing
{
    public interface ISyncDataHandler : ISyncHandler
    {
        long ProcessedDataSize { get; }
        long RemainingDataSize { get; }
        long TotalDataSize { get; }
        void OnSyncDataProcessed(SyncDataDirection direction, long processedData);
    }

    public enum SyncDataDirection
    {
        Upload,
        Download
    }
}
