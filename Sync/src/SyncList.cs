/*
 * Keeps the active syncs in a dictionary keyed by SyncID, and add, remove, lookup and disconnect
 * handling lock on that dictionary. Adding a sync subscribes to its client's Disconnected event.
 * When a client disconnects, the matching sync is cancelled and unsubscribed. It is then passed to
 * the derived class's HandleDisconnect if the client is a SyncClient, and finally removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Messaging.Client;

namespace Sync
{
    public abstract class SyncList : ISyncList
    {
        private readonly ConcurrentDictionary<string, ISync> _dicSyncs = new ConcurrentDictionary<string, ISync>();

        protected SyncList()
        {
        }

        public void Add(ISync pSync)
        {
            lock (_dicSyncs)
            {
                ISync removingSync;

                // At most one sync is kept per workspace name and client location. Any existing
                // sync for the same pair is taken off the list first, and it is not cancelled
                // here.
                var syncToRemove = _dicSyncs
                    .Where(s => s.Value.LocalReplica.WorkspaceName == pSync.LocalReplica.WorkspaceName && s.Value.Client.ConnectionInfo.LocationId == pSync.Client.ConnectionInfo.LocationId)
                    .ToList();

                foreach (var sync in syncToRemove)
                {
                    _dicSyncs.TryRemove(sync.Key, out removingSync);
                }

                // An entry with the same SyncID is then replaced by the new sync.
                if (_dicSyncs.ContainsKey(pSync.SyncID))
                {
                    _dicSyncs.TryRemove(pSync.SyncID, out removingSync);
                }

                _dicSyncs.TryAdd(pSync.SyncID, pSync);

                if (_dicSyncs.TryGetValue(pSync.SyncID, out removingSync))
                {
                    // Remove and Client_Disconnected take this handler off again.
                    removingSync.Client.Disconnected += Client_Disconnected;
                }
            }
        }

        public void Clear()
        {
            _dicSyncs.Clear();
        }

        protected virtual void Client_Disconnected(ISyncClient pClient)
        {
            lock (_dicSyncs)
            {
                // Finds the first sync whose client ID matches. A default pair with a null Key
                // means none matched, and nothing happens.
                var task = _dicSyncs.Where(s => s.Value.Client.ID == pClient.ID).FirstOrDefault();

                if (task.Key != null && _dicSyncs.ContainsKey(task.Key))
                {
                    ISync value;

                    if (_dicSyncs.TryGetValue(task.Key, out value))
                    {
                        value.Cancel();
                        value.Client.Disconnected -= Client_Disconnected;

                        // Only a SyncClient triggers HandleDisconnect; other client types are
                        // still cancelled and removed.
                        if (pClient is SyncClient)
                        {
                            HandleDisconnect(value);
                        }
                    }

                    ISync val;
                    _dicSyncs.TryRemove(task.Key, out val);
                }
            }
        }

        /// <summary>
        /// Lets derived lists react to a sync whose SyncClient disconnected. It is called inside
        /// the lock, after the sync was cancelled.
        /// </summary>
        protected abstract void HandleDisconnect(ISync sync);

        public ISync Get(Guid pTaskID)
        {
            lock (_dicSyncs)
            {
                ISync val;

                // Keys are SyncID strings, so the Guid is looked up by its ToString form. A sync
                // whose SyncID is not in that form is never found here.
                if (_dicSyncs.TryGetValue(pTaskID.ToString(), out val))
                {
                    return val;
                }

                return null;
            }
        }

        public List<ISync> Get(string pWorkpsaceName)
        {
            lock (_dicSyncs)
            {
                return _dicSyncs.Where(s => s.Value.LocalReplica.WorkspaceName == pWorkpsaceName).Select(s => s.Value).ToList();
            }
        }

        /// <summary>
        /// Unsubscribes the client handler before removing the entry. pCancel also signals the
        /// sync's cancellation token, and unknown IDs are ignored.
        /// </summary>
        public void Remove(string pSyncID, bool pCancel = false)
        {
            lock (_dicSyncs)
            {
                if (_dicSyncs.ContainsKey(pSyncID))
                {
                    ISync val;

                    if (_dicSyncs.TryGetValue(pSyncID, out val))
                    {
                        val.Client.Disconnected -= Client_Disconnected;

                        if (pCancel)
                        {
                            val.Cancel();
                        }
                    }

                    ISync sync;
                    _dicSyncs.TryRemove(pSyncID, out sync);
                }
            }
        }
    }
}
