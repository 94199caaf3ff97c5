/*
 * Ordered list of sync jobs for one workspace, holding at most one idle job added through Add.
 * Busy jobs stay in the list until they are removed after finishing or being cancelled.
 */
using DaldeNor;

using System.Collections.Generic;
using System.Linq;


namespace SyncLib.Client.Syncing
{
    public class WorkspaceSyncQueue
        : IWorkspaceSyncQueue
    {
        private const string CALLER = "WorkspaceSyncQueue";

        public int Count
        {
            get { return _syncs.Count; }
        }

        /// <summary>
        /// True when any job is not busy, meaning a job is already waiting to run.
        /// </summary>
        public bool AlreadyScheduled()
        {
            return _syncs.Any(s => !s.Busy);
        }

        public bool Add(ISyncJob pSyncJob)
        {
            // Refuses a second waiting job and returns false.
            if (AlreadyScheduled()) return false;
            _syncs.Add(pSyncJob);
            return true;
        }

        public bool Remove(ISyncJob pSyncJob)
        {
            return _syncs.Remove(pSyncJob);
        }

        public bool Cancel(string caller, string reason)
        {
            bool result = false;
            // Iterates over a copy because Remove changes the list. An empty queue returns false.
            foreach (var job in _syncs.ToList())
            {
                result = true;
                job.Cancel(new CancellationInfo(caller, reason));
                Remove(job);
            }
            return result;
        }

        public ISyncJob GetNextSyncJob()
        {
            // Returns jobs in insertion order, skipping busy ones, or null when every job is busy
            // or the list is empty.
            return _syncs.FirstOrDefault(s => !s.Busy);
        }

        private List<ISyncJob> _syncs = new List<ISyncJob>();
    }
}
