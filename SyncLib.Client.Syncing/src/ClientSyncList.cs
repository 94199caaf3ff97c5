/*
 * Client sync list whose disconnect handling disposes the disconnected sync's remote replica.
 */
using Sync;

namespace SyncLib.Client.Syncing
{
    public class ClientSyncList : SyncList, ISyncList
    {
        protected override void HandleDisconnect(ISync sync)
        {
            sync.RemoteReplica.Dispose();
        }
    }
}
