/*
 * A download transfer monitor that reports itself to the shared upload/download manager when
 * stopped, so its timing enters the download average.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class DownloadDataMonitor : DataMonitor, IDownloadDataMonitor
    {
        public DownloadDataMonitor(Guid pSyncId, long pBytesToTransfered) : base(pSyncId, pBytesToTransfered)
        {
        }

        public override void Stop()
        {
            base.Stop();
            DataUploadDownloadManager.Instace.ProcessMonitorData(this);
        }
    }
}
