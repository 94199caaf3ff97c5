/*
 * Times one sync run between Start and Stop, reports a seconds-per-byte rate and can be disposed.
 */
using System;

namespace SyncLib.Client.Syncing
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
