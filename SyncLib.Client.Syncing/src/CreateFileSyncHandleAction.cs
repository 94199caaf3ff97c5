/*
 * File create action built on the directory action base, passing handler and token through
 * unchanged.
 */
using System.Threading;

namespace SyncLib.Client.Syncing
{
    public class CreateFileSyncHandleAction : DirectorySyncHandleAction
    {
        public CreateFileSyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
        {
        }
    }
}
