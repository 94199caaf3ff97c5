/*
 * Process-wide singleton that forwards each list operation to the ISyncList passed to Initialize.
 * Initialize must run before any other call, since syncList starts null.
 */
using DaldeNor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sync
{
    public class SyncManager : Singleton<SyncManager>
    {
        private ISyncList syncList;

        private static readonly ConcurrentDictionary<string, ISync> _dicSyncs = new ConcurrentDictionary<string, ISync>();

        private SyncManager()
        {
        }

        /// <summary>
        /// A later call replaces the list, and syncs held by the previous list are not carried
        /// over.
        /// </summary>
        public void Initialize(ISyncList syncList)
        {
            this.syncList = syncList;
        }

        public void Add(ISync pSync)
        {
            syncList.Add(pSync);
        }

        public void Remove(string pSyncID, bool pCancel = false)
        {
            syncList.Remove(pSyncID, pCancel);
        }

        public ISync Get(Guid pTaskID)
        {
            return syncList.Get(pTaskID);
        }

        public List<ISync> Get(string pWorkpsaceName)
        {
            return syncList.Get(pWorkpsaceName);
        }

        public void Clear()
        {
            syncList.Clear();
        }
    }
}
