/*
 * Keeps running averages of seconds per byte for finished uploads and downloads, for use across
 * the sync client through one shared instance. Monitors pass themselves to ProcessMonitorData,
 * which stores them and calls Invalidate. Invalidate starts a background pass that prunes stale
 * entries and recomputes both averages. The pass then waits a second and runs again if more data
 * arrived while it was busy.
 */
using Connection;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public class DataUploadDownloadManager
    {

        /// <summary>
        /// Set whenever new monitor data arrives; the pass clears it at its start, so true after
        /// the pass means more data came in and another pass is needed.
        /// </summary>
        private bool _invalidate = false;
        /// <summary>
        /// Marks that a background pass is in progress; Invalidate only starts a new pass while
        /// this is false.
        /// </summary>
        private bool _invalidating = false;
        private static readonly object _syncroot = new object();

        private static DataUploadDownloadManager _instance = null;

        /// <summary>
        /// Created on first access; the second null check inside the lock stops two threads that
        /// both passed the first check from each creating an instance.
        /// </summary>
        public static DataUploadDownloadManager Instace
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncroot)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataUploadDownloadManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private static readonly int INVALIDATE_EVERY_N_SECONDS = 1;
        private static readonly int INVALIDATE_OLDER_THAN_N_MINUTES = 5;
        /// <summary>
        /// Pruning leaves this many stale entries in each collection and removes only the excess
        /// over it.
        /// </summary>
        private static readonly int MIN_TIME_ITEMS_TO_RETAIN = 10;
        /// <summary>
        /// Fallback seconds per byte, used as the starting average and whenever a collection is
        /// empty.
        /// </summary>
        private static readonly double BASE_SPEED_PER_BYTE = 0.000050;
        private readonly BlockingCollection<IUploadDataMonitor> _uploadTimePerByte = new BlockingCollection<IUploadDataMonitor>();
        private readonly BlockingCollection<IDownloadDataMonitor> _downloadTimePerByte = new BlockingCollection<IDownloadDataMonitor>();

        public double AvgUploadSpeedPerByte { get; private set; } = BASE_SPEED_PER_BYTE;
        public double AvgDownloadSpeedPerByte { get; private set; } = BASE_SPEED_PER_BYTE;
        public double ChunkSize { get; private set; } = 10000000; // 10 MB chunk size.

        private DataUploadDownloadManager()
        {
        }

        /// <summary>
        /// Replaces an average only while it still holds the base value and the measured speed is
        /// positive, e.g. an upload figure of 2,000,000 becomes 2000.
        /// </summary>
        private void SetBaseValues()
        {
            (long tcpDownloadSpeed, long tcpUploadSpeed, int tcpLatency) bandwidth = ConnectionFactory.GetBandwidthManager().GetBandwidthUsage();
            var tcpUploadSpeed = bandwidth.tcpUploadSpeed;
            var kbUploadSpeed = tcpUploadSpeed / 1000.0;
            if (object.Equals(this.AvgUploadSpeedPerByte, BASE_SPEED_PER_BYTE) && kbUploadSpeed > 0)
            {
                this.AvgUploadSpeedPerByte = kbUploadSpeed;
            }
            var tcpDownloadSpeed = bandwidth.tcpDownloadSpeed;
            var kbDownloadSpeed = tcpDownloadSpeed / 1000.0;
            if (object.Equals(this.AvgDownloadSpeedPerByte, BASE_SPEED_PER_BYTE) && kbDownloadSpeed > 0)
            {
                this.AvgDownloadSpeedPerByte = kbDownloadSpeed;
            }
        }

        public void ProcessMonitorData(IDownloadDataMonitor downloadMonitor)
        {
            _downloadTimePerByte.TryAdd(downloadMonitor);
            Invalidate();
        }

        public void ProcessMonitorData(IUploadDataMonitor uploadMonitor)
        {
            _uploadTimePerByte.TryAdd(uploadMonitor);
            Invalidate();
        }

        /// <summary>
        /// Recalculation happens off the caller's thread, so Stop on a monitor returns without
        /// waiting for the averages to update.
        /// </summary>
        private void Invalidate()
        {
            _invalidate = true;
            if (!_invalidating)
            {
                _invalidating = true;
                Task.Run(() =>
                {
                    _invalidate = false;
                    RemoveOldValues();
                    CaluclateDataUploadAndDownloadSpeed();
                    // The pass stays open for the delay, so _invalidating remains true and
                    // arrivals within that second fold into one rerun.
                    Task.Delay(INVALIDATE_EVERY_N_SECONDS * 1000).Wait();
                    _invalidating = false;
                    if (_invalidate)
                    {
                        Invalidate();
                    }
                });
            }
        }

        private void CaluclateDataUploadAndDownloadSpeed()
        {
            AvgUploadSpeedPerByte = GetAvgUploadSpeed();
            AvgDownloadSpeedPerByte = GetAvgDownloadSpeed();
        }

        /// <summary>
        /// Plain mean over all stored monitors, e.g. 0.00002 and 0.00004 give 0.00003; with none
        /// stored the base value is returned.
        /// </summary>
        private double GetAvgUploadSpeed()
        {
            if (_uploadTimePerByte.Count > 0)
            {
                return _uploadTimePerByte.Sum(t => t.GetSecondsPerByte) / _uploadTimePerByte.Count;
            }
            return BASE_SPEED_PER_BYTE;
        }

        private double GetAvgDownloadSpeed()
        {
            if (_downloadTimePerByte.Count > 0)
            {
                return _downloadTimePerByte.Sum(t => t.GetSecondsPerByte) / _downloadTimePerByte.Count;
            }
            return BASE_SPEED_PER_BYTE;
        }

        /// <summary>
        /// Counts entries started before five minutes ago; if there are more than ten, the oldest
        /// ten by StartTime are kept and the rest are counted for removal, e.g. 15 stale entries
        /// lead to 5 removals.
        /// </summary>
        private void RemoveOldValues()
        {
            var removeIfOlder = DateTime.Now.AddMinutes(-INVALIDATE_OLDER_THAN_N_MINUTES);

            //remove old entries from Upload Bag.
            var uploadItemsToBeRemoved = _uploadTimePerByte.Where(t => t.IsOlderThan(removeIfOlder)).ToList();
            if (uploadItemsToBeRemoved.Count > MIN_TIME_ITEMS_TO_RETAIN)
            {
                uploadItemsToBeRemoved =  uploadItemsToBeRemoved.OrderBy(t => t.StartTime).ToList();
                uploadItemsToBeRemoved = uploadItemsToBeRemoved.GetRange(MIN_TIME_ITEMS_TO_RETAIN, (uploadItemsToBeRemoved.Count - MIN_TIME_ITEMS_TO_RETAIN));
                uploadItemsToBeRemoved.ForEach(i =>
                {
                    // TryTake removes from the front of the collection's default queue, that is,
                    // the earliest added entries, one per counted item.
                    _uploadTimePerByte.TryTake(out IUploadDataMonitor monitor);
                });
            }

            //remove old entries from Download bag.
            var downloadItemsToBeRemoved = _downloadTimePerByte.Where(t => t.IsOlderThan(removeIfOlder)).ToList();
            if (downloadItemsToBeRemoved.Count > MIN_TIME_ITEMS_TO_RETAIN)
            {
                downloadItemsToBeRemoved = downloadItemsToBeRemoved.OrderBy(t => t.StartTime).ToList();
                downloadItemsToBeRemoved = downloadItemsToBeRemoved.GetRange(MIN_TIME_ITEMS_TO_RETAIN, (downloadItemsToBeRemoved.Count - MIN_TIME_ITEMS_TO_RETAIN));
                downloadItemsToBeRemoved.ForEach(i =>
                {
                    _downloadTimePerByte.TryTake(out IDownloadDataMonitor monitor);
                });
            }
        }
    }
}
