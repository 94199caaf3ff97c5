/*
 * File delete action that runs the base file action and reports the outcome through its completed
 * event. It reports true after a normal finish, and false when the base throws, after which the
 * exception is rethrown. Both Execute overloads follow this pattern, and AddToChildActions lets
 * linked actions register in the shared child list.
 */
using System.Threading;
using System.Threading.Tasks;
using IO.Path;
using DaldeNor;
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public class DeleteFileSyncHandleAction : FileSyncHandleAction, ISyncHandleActionBeforeParent
    {
        public event CompleteAction completed;

        public DeleteFileSyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
        {
        }

        public async override Task Execute()
        {
            try
            {
                await base.Execute();
                // A handler that throws here lands in the catch, so subscribers then see false
                // after true before the exception propagates.
                if (completed != null)
                {
                    completed(this, true);
                }
            }
            catch (System.Exception)
            {
                if (completed != null)
                {
                    completed(this, false);
                }
                throw;
            }
        }

        public async override Task Execute(ISyncHandleAction callingAction)
        {
            try
            {
                await base.Execute(callingAction);
                if (completed != null)
                {
                    completed(this, true);
                }
            }
            catch (System.Exception)
            {
                if (completed != null)
                {
                    completed(this, false);
                }
                throw;
            }
        }
        public void AddToChildActions(ISyncHandleActionBeforeParent action)
        {
            this._ChildActions.Add(action);
        }
    }
}
