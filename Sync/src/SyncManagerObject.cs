/*
 * Instance wrapper that implements ISyncManager by forwarding each call to the shared SyncManager
 * singleton, so code that depends on the interface reaches the same sync list everywhere. As with
 * SyncManager, Initialize must have been called first.
 */
using System;
using System.Collections.Generic;
using DaldeNor;

namespace Sync
{
    public class SyncManagerObject : ISyncManager
    {
        public void Add(ISync pSync)
        {
            Singleton<SyncManager>.Instance.Add(pSync);
        }

        public void Remove(string pSyncID, bool pCancel = false)
        {
            Singleton<SyncManager>.Instance.Remove(pSyncID, pCancel);
        }

        public ISync Get(Guid pTaskID)
        {
            return Singleton<SyncManager>.Instance.Get(pTaskID);
        }

        public List<ISync> Get(string pWorkpsaceName)
        {
            return Singleton<SyncManager>.Instance.Get(pWorkpsaceName);
        }

        public void Clear()
        {
            Singleton<SyncManager>.Instance.Clear();
        }
    }
}
