/*
 * File move action that runs the base file action and reports the result through Moved: true after
 * success, false when it throws, with the exception rethrown afterwards.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public class MoveFileSyncHandleAction : FileSyncHandleAction, ISyncHandleActionMoved
    {
        public event MovedAction Moved;

        public MoveFileSyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
        {
        }

        public override async Task Execute()
        {
            try
            {
                // A Moved handler that throws after success is caught here too, so subscribers
                // then also receive false before the error propagates.
                await base.Execute();
                if (Moved != null)
                {
                    Moved(this, true);
                }
            }
            catch (System.Exception)
            {
                if (Moved != null)
                {
                    Moved(this, false);
                }
                throw;
            }
        }

        /// <summary>
        /// Passes the calling action to the base overload; the reporting matches Execute().
        /// </summary>
        public override async Task Execute(ISyncHandleAction callingAction)
        {
            try
            {
                await base.Execute(callingAction);
                if (Moved != null)
                {
                    Moved(this, true);
                }
            }
            catch (System.Exception)
            {
                if (Moved != null)
                {                    
                    Moved(this, false);
                }
                throw;
            }
        }
    }

}
