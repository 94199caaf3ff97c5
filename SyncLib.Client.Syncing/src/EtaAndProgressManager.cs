/*
 * Holds one progress and ETA session per sync id in a single lazily created shared instance.
 * Callers fetch a session by id, which creates it on first request, and remove it when that sync
 * is finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SyncLib.Client.Syncing
{
    public class EtaAndProgressManager
    {
        static object _syncroot = new object();
        private static EtaAndProgressManager _instance = null;

        /// <summary>
        /// The second null check inside the lock keeps two threads that both saw null from each
        /// creating an instance.
        /// </summary>
        public static EtaAndProgressManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncroot)
                    {
                        if (_instance == null)
                        {
                            _instance = new EtaAndProgressManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private ConcurrentDictionary<Guid, IEtaAndProgressSession> _syncSessions = new ConcurrentDictionary<Guid, IEtaAndProgressSession>();

        private EtaAndProgressManager()
        {
        }

        public bool GuidExists(Guid syncId)
        {
            return _syncSessions.ContainsKey(syncId);
        }

        /// <summary>
        /// If two threads add the same id at once, TryAdd keeps only the first session, and both
        /// callers then read that stored one.
        /// </summary>
        public IEtaAndProgressSession GetSessionByGuid(Guid syncId)
        {
            if (!GuidExists(syncId))
            {
                _syncSessions.TryAdd(syncId, new EtaAndProgressSession());
            }
            return _syncSessions[syncId];
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public void RemoveSession(Guid syncId)
        {
            if (GuidExists(syncId))
            {
                _syncSessions.TryRemove(syncId, out IEtaAndProgressSession session);
            }
        }


    }
}
