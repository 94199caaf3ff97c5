/*
 * An upload transfer monitor that reports itself to the shared upload/download manager when
 * stopped, so its timing enters the upload average.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class UploadDataMonitor : DataMonitor, IUploadDataMonitor
    {
        public UploadDataMonitor(Guid pSyncId, long pBytesToTransfered) : base(pSyncId, pBytesToTransfered)
        {
        }

        public override void Stop()
        {
            base.Stop();
            DataUploadDownloadManager.Instace.ProcessMonitorData(this);
        }
    }
}
