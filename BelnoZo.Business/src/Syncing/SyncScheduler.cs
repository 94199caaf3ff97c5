/*
 * Keeps a static queue of sync jobs for each sync name, so that at most one job per name runs at a
 * time. `schedule` adds a job only when no idle job is already waiting for that name. Each job's
 * `finished` event removes it from the queue and asks `StartJobIfRequired` to start the next idle
 * one. `cancel` and `cancelAll` drop waiting jobs and cancel running ones; cancelled jobs leave
 * the queue through the same `finished` path. All queue access goes through `_objQueueLock`, but
 * jobs are built and started outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accounts;
using Logging;
using BelnoZo.Business.Syncing.NewSyncEngine;
using Client.Workspace;
using DB;
using SyncLib.DB.Indexing;
using Messaging.Client;
using SyncLib.Client.IO.filesystem;
using SyncLib.Client.Replica;
using SyncLib.Client.Vault.Dashboard;
using Sync;
using System.Security.Principal;
using Vault;
using Logging.Targets;

namespace BelnoZo.Business.Syncing
{
    public class SyncScheduler
    {
        #region Private Instance Members

        /// <summary>
        /// Guards every read and write of `_dicQueue`, including the calls from job `finished`
        /// events.
        /// </summary>
        private static readonly object _objQueueLock = new object();
        /// <summary>
        /// Maps a sync name to its queued jobs in order. The first entry that is not `Busy` is the
        /// next one to start.
        /// </summary>
        private static readonly Dictionary<string, List<NewSyncJob>> _dicQueue = new Dictionary<string, List<NewSyncJob>>();
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncScheduler));

        #endregion

        /// <summary>
        /// Returns the `OldSyncJob` of the newly queued job, or null when nothing was queued
        /// because an idle job already waits or creation failed. Either way it then tries to start
        /// the queue.
        /// </summary>
        public static ISyncJob schedule(ISyncInfo pSI, Workspace pWorkspace)
        {
            //check if sync already scheduled
            bool schedule = false;
            // The decision is made under the lock, but the job itself is created and added later
            // in `createJob`, outside this block.
            lock (_objQueueLock)
            {
                if (!_dicQueue.ContainsKey(pSI.Name))
                {
                    _dicQueue.Add(pSI.Name,
                        new List<NewSyncJob>());
                    schedule = true;
                }
                else
                {
                    schedule = true;
                    // Any idle job means a run is still pending and will pick up the new changes.
                    // For example, with one busy job queued, a call adds a second job; the next
                    // call finds that idle second job and adds nothing.
                    foreach (var newSyncJob in _dicQueue[pSI.Name])
                        if (!newSyncJob.Busy)
                        {
                            log.Info("Sync not needed, already scheduled for " + pSI.Name);
                            schedule = false;
                        }
                }
            }

            ISyncJob result = null;
            if (schedule)
            {
                var newJob = createJob(pSI);
                if (newJob != null)
                {
                    result = newJob.OldSyncJob;
                }
            }

            //check if something needs to be done
            StartJobIfRequired(pSI.Name);

            return result;
        }

        public static void cancelAll()
        {
            lock (_objQueueLock)
            {
                foreach (var workspaceName in _dicQueue.Keys)
                {
                    // Runs from the end so that removing idle entries does not shift the indexes
                    // still to be visited.
                    for (int i = _dicQueue[workspaceName].Count - 1; i >= 0; i--)
                    {
                        var job = _dicQueue[workspaceName][i];
                        if (job.Busy)
                        {
                            // Busy jobs are only asked to cancel. They stay in the list until
                            // their `finished` handler removes them.
                            job.Cancel(Sync.SyncResult.Cancelled, true);
                        }
                        else
                        {
                            _dicQueue[workspaceName].Remove(job);
                        }
                    }
                }
            }
        }

        public static void cancel(string pName)
        {
            lock (_objQueueLock)
            {
                if (_dicQueue.ContainsKey(pName))
                {
                    // Remove waiting jobs from queue
                    _dicQueue[pName].RemoveAll(j => j.Busy == false);

                    // Cancel the busy job in queue
                    NewSyncJob job = _dicQueue[pName]
                        .Where(j => j.Busy)
                        .FirstOrDefault();

                    // Only the first busy job is cancelled; the waiting ones were already removed
                    // above.
                    if (job != null)
                    {
                        job.Cancel(Sync.SyncResult.Cancelled, true);
                    }
                    else
                        return;
                }
            }
        }

        private static void StartJobIfRequired(string workspaceName)
        {
            // When the replica reports `FULLY_INDEXED`, this returns without starting anything. A
            // null replica makes the comparison false, so the queue is processed.
            if (ReplicaManager.Get(workspaceName)?.GetIndexStatus() ==
                IndexStatus.FULLY_INDEXED)
            {
                return;
            }

            NewSyncJob job = null;
            lock (_objQueueLock)
            {
                // Starts the head of the queue only when nothing for this name is running. This
                // keeps runs one at a time per name.
                if (!_dicQueue[workspaceName].Any(j => j.Busy))
                {
                    job = _dicQueue[workspaceName].FirstOrDefault();
                }
            }

            job?.Start();
        }

        private static NewSyncJob createJob(ISyncInfo pSI)
        {
            var sJob = SyncJobFactory.create(pSI);

            ISyncClient syncClient = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(pSI.Ws);

            var replica = ReplicaManager.Get(pSI.Ws.Name);
            // The vault's indexer is looked up before the null checks below. Only a null replica
            // or a null `Indexer` leads to the warnings.
            var indexer = VaultManager.GetVault(pSI.Ws.Name).Indexer;

            if (replica == null)
            {
                log.Warn("Can't create SyncJob: Localreplica not intialized yet for " + pSI.Name + ".");
                return null;
            }

            if (indexer == null)
            {
                log.Warn("Can't create SyncJob: Indexer not intialized yet for " + pSI.Name + ".");
                return null;
            }

            LogGroup objLoggers = LogManager.GetNamedLoggers(new[]
            {
                LogTargets.SyncLog(pSI.Ws.Name),
                LogTargets.IndexLog(pSI.Ws.Name),
                LogTargets.ProblemLog(pSI.Ws.Name),
                LogTargets.FilesystemLog(pSI.Ws.Name),
                LogTargets.ApplicationLog
            });
            // The remote replica wraps the persistent sync client, together with the local
            // replica's ignore filter.
            var remoteReplica = new ClientRemoteReplica(syncClient, replica, pSI.Ws.Name, replica.IgnoreFilter);

            var objJob = new NewSyncJob(replica,
                indexer, remoteReplica, sJob, objLoggers, pSI.Authenticator);
            // The handler captures `objJob`, so the finished callback always removes this exact
            // instance from the queue.
            objJob.finished += (s, a) => SyncJobFinished(s, a, objJob);

            lock (_objQueueLock)
            {
                // This adds to the list for `pSI.Name`. That list exists because `schedule`
                // created it before calling here.
                _dicQueue[pSI.Name].Add(objJob);
            }

            return objJob;
        }

        private static void SyncJobFinished(object sender, EventArgs args, NewSyncJob newSyncJob)
        {
            lock (_objQueueLock)
            {
                // The job is looked up by its workspace name. If the job is already gone, for
                // example after `cancelAll` removed it, nothing is removed, but the queue is still
                // processed.
                if (_dicQueue.ContainsKey(newSyncJob.Workspace.Name))
                {
                    if (_dicQueue[newSyncJob.Workspace.Name].Contains(newSyncJob))
                    {
                        _dicQueue[newSyncJob.Workspace.Name].Remove(newSyncJob);
                    }
                }
            }

            // Called outside the lock, so the next job's `Start` does not run while the lock is
            // held.
            StartJobIfRequired(newSyncJob.Workspace.Name);
        }
    }
}
