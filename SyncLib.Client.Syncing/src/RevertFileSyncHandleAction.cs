/*
 * Wraps the inherited file action so listeners on completed learn whether it finished, raising
 * true after the base Execute returns and false when it throws, then rethrowing so the worker
 * still sees the failure. It can also take child actions that must run before their parent.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public class RevertFileSyncHandleAction : FileSyncHandleAction, ISyncHandleActionBeforeParent
    {
        public RevertFileSyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token) { }

        #region Evented version

        public event CompleteAction completed;

        public override async Task Execute()
        {
            try
            {
                await base.Execute();
                completed?.Invoke(this, true);

            }
            catch (System.Exception)
            {

                completed?.Invoke(this, false);
                throw;
            }

        }

        #endregion

        public override async Task Execute(ISyncHandleAction callingAction) 
        {

            try
            {

                await base.Execute(callingAction);
                completed?.Invoke(this, true);

            }
            catch (System.Exception)
            {

                completed?.Invoke(this, false);
                throw;
            }


        }

        /// <summary>
        /// Appends to the inherited child list, so the action is queued along with the other
        /// children when HandleChildActions next runs for this action.
        /// </summary>
        public void AddToChildActions(ISyncHandleActionBeforeParent action)
        {
            _ChildActions.Add(action);
        }
    }
}
