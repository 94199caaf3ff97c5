/*
 * Common base for transfer handlers: tracks processed, remaining and total byte counts and turns
 * each progress callback into a Progress percentage. On completion the counts are forced to
 * finished values, then the base completion runs and the handler disposes itself, which removes it
 * from SyncProgressDelegator.
 */
using Logging;
using DaldeNor;
using SyncLib.Client.Replica;
using System;

namespace SyncLib.Client.Syncing
{
    public abstract class SyncDataHandler : SyncHandler, ISyncDataHandler
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncDataHandler));

        public long ProcessedDataSize { get; protected set; }
        public long RemainingDataSize { get; protected set; }
        public long TotalDataSize { get; protected set; }

        protected SyncDataHandler(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        protected override void Completed()
        {
            // Sets finished values even if the last callback reported fewer bytes than the total.
            this.ProcessedDataSize = this.TotalDataSize;
            this.RemainingDataSize = 0;
            base.Completed();
            Dispose();
        }

        #region IDisposable Support

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                // Unsubscribes only on the explicit Dispose path; the flag makes later calls do
                // nothing.
                SyncProgressDelegator.Instance.Unsubscribe(this);
            }

            disposed = true;
        }

        #endregion

        public virtual void OnSyncDataProcessed(SyncDataDirection direction, long processedData)
        {
            this.ProcessedDataSize = processedData;
            // E.g. total 400 and processed 100 give remaining 300 and Progress 25; a zero total
            // reports 100 instead of dividing by zero.
            this.RemainingDataSize = this.TotalDataSize - this.ProcessedDataSize;

            if (this.TotalDataSize == 0)
            {
                this.Progress = 100;
            }
            else
            {
                this.Progress = ((double)ProcessedDataSize / this.TotalDataSize) * 100;
            }
        }
    }
}
