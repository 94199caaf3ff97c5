/*
 * Base for directory actions, tying the shared sync action base to the directory action interface
 * without adding behavior.
 */
using SyncLib.DB.Models;
using System.Threading;

namespace SyncLib.Client.Syncing
{
    public class DirectorySyncHandleAction : SyncHandleAction, IDirectorySyncHandleAction
    {
        public DirectorySyncHandleAction(ISyncHandler handler, CancellationToken token)
            : base(handler, token)
        {
        }
    }
}
