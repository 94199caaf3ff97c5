/*
 * Base for file actions, joining the shared sync action base with the file action interface.
 */
using System.Threading;

namespace SyncLib.Client.Syncing
{
    public class FileSyncHandleAction : SyncHandleAction, IFileSyncHandleAction
    {
        public FileSyncHandleAction(ISyncHandler handler, CancellationToken token)
            : base(handler, token)
        {
        }
    }
}
