/*
 * Builds a SyncJob for the given sync info, using settings from SyncSettingsFactory.
 */
using SyncLib.Client.Indexing;

namespace BelnoZo.Business.Syncing
{
    public class SyncJobFactory
    {
        public static SyncJob create(ISyncInfo pSyncInfo)
        {
            return new SyncJob(pSyncInfo, SyncSettingsFactory.get());
        }
    }
}
