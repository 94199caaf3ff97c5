/*
 * Declares a scheduler for event, full, single-path and multi-path index runs. The work itself is
 * supplied as delegates through the four Set methods. Each Schedule call returns a Guid paired
 * with a ManualResetEvent, and GetIndexResult reads a run's bool outcome by that Guid. The Bussy
 * flags and the Wait methods cover the same three kinds of run.
 */
using IO;
using IO.Path;
using System;
using System.Collections.Generic;
using System.Threading;
using SyncLib.Cancellation;
using SyncLib.Event;

namespace SyncLib.Index
{
    public interface IIndexscheduler : ICancellable
    {
        bool EventIndexBussy { get; }
        bool IndexBussy { get; }
        bool PathIndexBussy { get; }

        string WorkspaceName { get; }

        (Guid, ManualResetEvent) ScheduleEventIndex(IEnumerable<IReplicaEvent> events);
        (Guid, ManualResetEvent) ScheduleFullIndex();
        (Guid, ManualResetEvent) SchedulePathIndex(IPath path);
        (Guid, ManualResetEvent) SchedulePathsIndex(IEnumerable<IPath> paths);

        bool GetIndexResult(Guid guid);

        void SetEventIndexFunc(Func<IEnumerable<IReplicaEvent>, bool> func);
        void SetFullIndexFunc(Func<bool> func);
        void SetPathIndexFunct(Func<IPath, bool> func);
        void SetPathsIndexFunc(Func<IEnumerable<IPath>, bool> func);
        void WaitForCompletion();
        void WaitForEventIndexCompletion();
        void WaitForPathIndexCompletion();
    }
}
