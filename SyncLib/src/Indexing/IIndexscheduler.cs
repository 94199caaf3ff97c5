/*
 * Declares a scheduler for full, single-path, multi-path and filesystem-event indexing. The work
 * for each kind is supplied as a delegate through the Set members. Each Schedule call returns a
 * Guid paired with a ManualResetEvent the caller can wait on, and GetIndexResult looks up a bool
 * result by Guid. Busy flags and WaitFor members report progress for each kind.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IO.filesystem.Watcher;
using IO.Path;
using DaldeNor;

namespace SyncLib.Indexing
{
    public interface IIndexscheduler : ICancellable, IDisposable, ITokenCancelled
    {

        bool EventIndexBussy { get; }
        bool IndexBussy { get; }
        bool PathIndexBussy { get; }
        string WorkspaceName { get; }

        bool GetIndexResult(Guid guid);

        (Guid scheduleId, ManualResetEvent resetEvent) ScheduleEventIndex(IEnumerable<IFilesystemEvent> events);
        (Guid scheduleId, ManualResetEvent resetEvent) ScheduleFullIndex();
        (Guid scheduleId, ManualResetEvent resetEvent) SchedulePathIndex(IPath path);
        (Guid scheduleId, ManualResetEvent resetEvent) SchedulePathsIndex(IEnumerable<IPath> paths);

        /// <summary>
        /// These delegate shapes match the synchronous IIndexer methods IndexFilesystemEvents,
        /// Index, IndexPath and IndexPaths, so those methods can be passed here.
        /// </summary>
        void SetEventIndexFunc(Func<IEnumerable<IFilesystemEvent>, bool> func);
        void SetFullIndexFunc(Func<bool> func);
        void SetPathIndexFunct(Func<IPath, bool> func);
        void SetPathsIndexFunc(Func<IEnumerable<IPath>, bool> func);
        void WaitForCompletion();
        void WaitForEventIndexCompletion();
        void WaitForPathIndexCompletion();
    }
}
