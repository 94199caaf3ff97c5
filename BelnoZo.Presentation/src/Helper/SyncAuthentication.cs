/*
 * Decides whether a sync may start: while the offline events source reports it is updating, it
 * refuses with a reason text, and otherwise it allows the sync.
 */
using Client.Vault.Offline;
using SyncLib.Client.Syncing;

namespace BelnoZo.Presentation.Helper
{
    public class SyncAuthentication : ISyncAuthentication
    {
        private readonly IOfflineEvents offlineEvents;
        public SyncAuthentication(IOfflineEvents offlineEvents)
        {
            this.offlineEvents = offlineEvents;
        }

        public (bool, string) IsSyncAllowd()
        {
            if (offlineEvents.IsUpdating)
            {
                return (false,"Can't sync while checking offline changes");
            }
            return (true, "Sync Allowed");
        }
    }

}
