/*
 * Times one transfer of a known byte count and derives seconds per byte from it. The constructor
 * stores the sync id and byte count and calls Start, so timing begins at creation. Stop records
 * the end, and Dispose calls Stop only while the monitor is not stopped, so disposing a running
 * monitor closes its time window.
 */
using Logging;
using System;

using Messaging;
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public interface IDataMonitor : IDisposable
    {
        Guid SyncId { get; }
        DateTime StartTime { get; }
        DateTime StopTime { get; }
        double GetSecondsPerByte { get; }

        bool IsOlderThan(DateTime pTime);
        void Start();
        void Stop();
    }

    public class DataMonitor : IDataMonitor
    {
        public Guid SyncId { get; private set; }

        public DateTime StartTime { get; protected set; } = DateTime.Now;
        public DateTime StopTime { get; protected set; } = DateTime.Now;

        protected long _bytesToTransfer = 0;

        public double GetSecondsPerByte
        {
            get
            {
                // Elapsed milliseconds divided by 1000, so the value named milliSeconds is in
                // seconds; e.g. 2000 ms over 1000 bytes gives 2 / 1000 = 0.002. With no bytes to
                // transfer the result is 0.
                var milliSeconds = (StopTime - StartTime).TotalMilliseconds / 1000;
                if (_bytesToTransfer > 0) return milliSeconds / _bytesToTransfer;
                return 0;
            }
        }

        protected internal DataMonitor(Guid pSyncId, long pBytesToTransfered)
        {
            this.SyncId = pSyncId;
            this._bytesToTransfer = pBytesToTransfered;
            Start();
        }

        public void Start()
        {
            StartTime = DateTime.Now;
            _stopped = false;
        }

        public virtual void Stop()
        {
            StopTime = DateTime.Now;
            _stopped = true;
        }

        public bool IsOlderThan(DateTime pTime)
        {
            return StartTime < pTime;
        }

        #region IDisposable Support

        private bool _disposed = false;
        private bool _stopped = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (_disposed) { return; }
            _disposed = true;
            if (!_stopped) { Stop(); }
        }

        #endregion

    }
}
