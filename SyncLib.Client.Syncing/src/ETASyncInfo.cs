/*
 * Sync info that also carries a mutable ETA and progression, which Syncer updates when it receives
 * notifications.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class ETASyncInfo : Sync.SyncInfo
    {
        internal Eta eta;
        private const string naEtaValue = "N/A";

        internal ETASyncInfo(Eta eta)
        {
            this.eta = eta;
        }

        internal void UpdateEta(TimeSpan eta, double progression)
        {
            this.eta.TimeSpan = eta;
            this.eta.Progression = progression;
        }

        internal void UpdateSyncStatus(Sync.SyncState state)
        {
            this.SyncState = state;
        }

        public ReadonlyEta Eta
        {
            get
            {
                // Builds a new ReadonlyEta on every read, so a snapshot already handed out keeps
                // its values when UpdateEta runs later.
                return eta.GetReadOnly();
            }
        }
    }
}
