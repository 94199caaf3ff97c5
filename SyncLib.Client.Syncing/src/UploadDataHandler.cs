/*
 * Upload-side counterpart of the download handler: joins SyncProgressDelegator before running,
 * logs the per-file upload percent and refreshes the ETA session only for Upload-direction
 * callbacks.
 */
using IO;
using Logging;
using DaldeNor;
using SyncLib.Client.Replica;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public abstract class UploadDataHandler : SyncDataHandler, IUploadDataHandler
    {
        protected UploadDataHandler(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        public override async Task Run()
        {
            SyncProgressDelegator.Instance.Subscribe(this);
            await base.Run();
        }

        #region event handler

        public override void OnSyncDataProcessed(SyncDataDirection direction, long processedData)
        {
            int perc = 0;
            // The cast truncates: 999 of 1000 bytes gives 99 and is logged, while exactly 1000
            // gives 100 and is not.
            if (this.TotalDataSize != 0) perc = (int)((processedData / (double)this.TotalDataSize) * 100);
            if(perc != 100) this.syncLog.Info($"-----> Uploading file {CompareEvent.Event.Path} [{perc} %]");
            
            // Updates sizes and Progress before the session receives this handler.
            base.OnSyncDataProcessed(direction, processedData);
            if (direction == SyncDataDirection.Upload)
                EtaAndProgressManager.Instance.GetSessionByGuid(this.SyncId).UpdateHandler(this);
        }

        #endregion
    }
}
