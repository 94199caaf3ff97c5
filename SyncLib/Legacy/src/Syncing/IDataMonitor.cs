/*
 * Times one sync id between Start and Stop, reports seconds per byte, and checks whether it is
 * older than a given time.
 */
using System;

namespace SyncLib.Syncing
{
    public interface IDataMonitor : IDisposable
    {
        Guid SyncId { get; }
        DateTime StartTime { get; }
        DateTime StopTime { get; }

        double GetSecondsPerByte { get; }

        void Start();
        void Stop();

        bool IsOlderThan(DateTime pTime);
    }
}
