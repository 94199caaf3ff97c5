/*
 * Download-side data handler. It subscribes itself for progress callbacks when run, logs the
 * per-file download percent and pushes download-direction updates into the ETA session for its
 * sync id; unsubscription happens in SyncDataHandler's Dispose after completion.
 */
using IO;
using Logging;
using DaldeNor;
using SyncLib.Client.Replica;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public abstract class DownloadDataHandler : SyncDataHandler, IDownloadDataHandler
    {
        protected DownloadDataHandler(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }
        
        public override async Task Run()
        {
            SyncProgressDelegator.Instance.Subscribe(this);
            await base.Run();
        }

        public override void OnSyncDataProcessed(SyncDataDirection direction, long processedData)
        {
            int perc = 0;
            // Truncated percent, e.g. 250 of 1000 bytes gives 25; a zero TotalDataSize leaves 0.
            if (this.TotalDataSize != 0) perc = (int)((processedData / (double)this.TotalDataSize) * 100);
            if (perc != 100) this.syncLog.Info($"-----> Downloading file {CompareEvent.Event.Path} [{ perc} %]");

            // Runs first so the sizes and Progress are current when this handler is handed to the
            // ETA session.
            base.OnSyncDataProcessed(direction, processedData);
            if (direction == SyncDataDirection.Download)
                EtaAndProgressManager.Instance.GetSessionByGuid(this.SyncId).UpdateHandler(this);
        }

    }
}
