/*
 * Directory create action that adds a Created event and otherwise relies on the directory base
 * action.
 */
using System.Threading;

namespace SyncLib.Client.Syncing
{
    public class CreateDirectorySyncHandleAction : DirectorySyncHandleAction
    {
        public event CreatedAction Created;

        public CreateDirectorySyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
        {
        }
    }
}
