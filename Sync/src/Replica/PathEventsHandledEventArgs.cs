/*
 * Carries one read-only flag telling PathEventsHandled subscribers whether a sync is needed.
 */
using System;

namespace Sync.Replica
{
    public class PathEventsHandledEventArgs : EventArgs
    {
        private bool _syncRequired;

        public PathEventsHandledEventArgs(bool pSyncRequired)
        {
            _syncRequired = pSyncRequired;
        }

        public bool SyncRequired {get {return _syncRequired;}}
    }
}
