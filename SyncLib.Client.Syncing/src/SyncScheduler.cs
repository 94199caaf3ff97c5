/*
 * Keeps one job queue per workspace name and starts the jobs in each queue. Scheduling adds a job
 * only when no idle job is already waiting, then tries to start the next idle job. A finished job
 * is removed and the next one is started. Cancelling cancels every job of a workspace and drops
 * the queue once it is empty. Derived classes decide how a sync job is built from the sync info.
 */
using Logging.Targets;
using DaldeNor;

using System.Collections.Concurrent;
using System.Collections.Generic;

using _l = Logging;
using System;

namespace SyncLib.Client.Syncing
{
    public abstract class SyncScheduler<T> : ISyncScheduler<T>
        where T : ISyncInfo
    {
        /// <summary>
        /// Per-workspace logging goes through the sync info's own log group. This log group and the
        /// application log are used only for messages that are not tied to a workspace.
        /// </summary>
        protected readonly _l.LogGroup _logger;
        protected readonly _l.ILog _applicationLog;

        /// <summary>
        /// Called for each job that is queued. One job is created per successful schedule.
        /// </summary>
        protected abstract ISyncJob CreateSyncJob(T syncInfo);

        /// <summary>
        /// Workspace name to queue. Entries are added on first schedule and removed when a cancel
        /// leaves the queue empty.
        /// </summary>
        protected readonly ConcurrentDictionary<string, IWorkspaceSyncQueue> _currentSyncs = new ConcurrentDictionary<string, IWorkspaceSyncQueue>();

        public SyncScheduler(_l.LogGroup logger)
        {
            _logger = logger;
            _applicationLog = logger.GetLog(LogTargets.ApplicationLog);
        }

        /// <summary>
        /// Returns false when the workspace queue already holds an idle job, so repeated calls
        /// while one is waiting add nothing and log nothing. Example: the first call for a new
        /// workspace creates the queue, adds a job and starts it. If a second call comes while that
        /// job is still idle, it returns false.
        /// </summary>
        public bool ScheduleSync(T syncInfo, string caller, string reason)
        {
            bool created;
            if (!_currentSyncs.ContainsKey(syncInfo.WorkspaceName))
            {
                _currentSyncs.TryAdd(syncInfo.WorkspaceName, new WorkspaceSyncQueue());
                _currentSyncs[syncInfo.WorkspaceName].Add(CreateSyncJob(syncInfo));
                created = true;
            }
            else if (_currentSyncs[syncInfo.WorkspaceName].AlreadyScheduled())
            {
                created = false;
            }
            else
            {
                _currentSyncs[syncInfo.WorkspaceName].Add(CreateSyncJob(syncInfo));
                created = true;
            }

            if (created)
            {
                // A null or empty reason adds nothing to the log line. Otherwise the text reads
                // "reason: " followed by the reason.
                reason = String.IsNullOrEmpty(reason) ? "" : "reason: " + reason;
                syncInfo.Logs.GetLog(LogTargets.AllSyncLogTag)?.Info("Sync scheduled by " + caller + " " + reason);
                StartSyncJobIfRequired(syncInfo.WorkspaceName);
            }

            return created;
        }

        /// <summary>
        /// Returns the queue's cancel result, which is true when at least one job was cancelled.
        /// Returns false for a workspace that has no queue.
        /// </summary>
        public bool CancelSync(T syncInfo, string caller, string reason)
        {
            if (_currentSyncs.ContainsKey(syncInfo.WorkspaceName))
            {
                reason = String.IsNullOrEmpty(reason) ? "" : "reason: " + reason;
                syncInfo.Logs.GetLog(LogTargets.AllSyncLogTag)?.Info("Start cancelling sync by " + caller + " " + reason);
                var result = _currentSyncs[syncInfo.WorkspaceName].Cancel(caller, reason);

                // The queue is removed only if it is empty after cancelling, so the next schedule
                // starts with a fresh queue.
                if (_currentSyncs[syncInfo.WorkspaceName].Count == 0)
                {
                    _currentSyncs.TryRemove(syncInfo.WorkspaceName, out var workspaceSyncList);
                }
                syncInfo.Logs.GetLog(LogTargets.AllSyncLogTag)?.Info("Sync cancelled by " + caller + " " + reason);
                return result;
            }

            return false;
        }

        public void CancelAll(string caller, string reason)
        {
            reason = String.IsNullOrEmpty(reason) ? "" : "reason: " + reason;
            // Enumerating a ConcurrentDictionary allows removing entries while iterating, so empty
            // queues can be dropped inside the loop.
            foreach (var workspaceSyncQueue in _currentSyncs)
            {
                _applicationLog.Info("Start cancelling sync by " + caller + " " + reason);
                workspaceSyncQueue.Value.Cancel(caller, reason);
                if (_currentSyncs[workspaceSyncQueue.Key].Count == 0)
                {
                    _currentSyncs.TryRemove(workspaceSyncQueue.Key, out var workspaceSyncList);
                }
                _applicationLog.Info("Sync cancelled by " + caller + " " + reason);
            }
        }

        /// <summary>
        /// Starts the first idle job of the workspace, if there is one. An empty queue, a queue
        /// whose jobs are all busy, or a missing queue starts nothing.
        /// </summary>
        protected void StartSyncJobIfRequired(string pWorkspaceName)
        {
            if (_currentSyncs.ContainsKey(pWorkspaceName))
            {
                var job = _currentSyncs[pWorkspaceName].GetNextSyncJob();
                job?.Start();
            }
        }

        /// <summary>
        /// Drops the finished job from its workspace queue and then starts the next idle job. If
        /// the sender is not an ISyncJob, null is passed to Remove and nothing is removed.
        /// </summary>
        protected void SyncJob_Finished(object sender, Sync.SyncEventArgs e)
        {
            if (_currentSyncs.ContainsKey(e.WorkspaceName))
            {
                _currentSyncs[e.WorkspaceName].Remove(sender as ISyncJob);
            }
            StartSyncJobIfRequired(e.WorkspaceName);
        }

    }
}
