// Written from its caller 083 SyncClient/MessageSender: runs and tracks named background tasks.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace DaldeNor
{
    public class TaskRunner
    {
        public static TaskRunner Instance { get; } = new TaskRunner();

        /// <summary>Name of every task started or tracked here that has not finished yet.</summary>
        private readonly ConcurrentDictionary<Task, string> running = new ConcurrentDictionary<Task, string>();

        /// <summary>Starts a task that was created but not started, and tracks it until it ends.</summary>
        public void RunTask(string pName, Task pTask)
        {
            Track(pName, pTask);
            if (pTask.Status == TaskStatus.Created)
                pTask.Start();
        }

        /// <summary>Tracks a running task until it ends; the result is handed on unchanged.</summary>
        public Task<T> TrackAsyncTaskWithResult<T>(string pName, Task<T> pTask)
        {
            Track(pName, pTask);
            return pTask;
        }

        private void Track(string pName, Task pTask)
        {
            running[pTask] = pName;
            // The fault is read here, so an exception nobody awaited does not surface as unobserved.
            pTask.ContinueWith(t => { running.TryRemove(t, out _); _ = t.Exception; }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
