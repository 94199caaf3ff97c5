/*
 * Directory delete action that waits for linked child actions. LinkChild records each child's path
 * in _DependingPaths and registers this directory in the child's child list. Paths leave the list
 * through ParentCompleted, a successful OnChildCompleted, or the calling action in
 * Execute(callingAction). Only that overload is gated: it runs the base work once the list is
 * empty, while Execute() runs at once. Either way completed reports true or false, and failures
 * are rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public class DeletedDirectorySyncHandleAction : DirectorySyncHandleAction, ISyncHandleActionBeforeParent, ISyncHandleActionAfterChildren
    {
        public event CompleteAction completed;
        private System.Collections.Generic.List<string> _DependingPaths = new System.Collections.Generic.List<string>();
        public int DependingPathCount { get { return _DependingPaths.Count; } }

        public DeletedDirectorySyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
        {
        }

        public async override Task Execute()
        {
            try
            {
                await base.Execute();
                if (completed != null)
                {
                    completed(this, true);
                }
            }
            catch (Exception)
            {
                if (completed != null)
                {
                    completed(this, false);
                }
                throw;
            }
        }

        /// <summary>
        /// Example: with two children linked, the first child's call removes its path and returns
        /// with nothing run and no event raised; the second empties the list and runs the base
        /// work.
        /// </summary>
        public async override Task Execute(ISyncHandleAction callingAction)
        {
            try
            {
                _DependingPaths.Remove(callingAction.Handler.CompareEvent.Event.Path);
                if (_DependingPaths.Count == 0)
                {
                    await base.Execute();

                    if (completed != null)
                    {
                        completed(this, true);
                    }
                }
            }
            catch (Exception)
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

        public void AddDepeningPath(string path)
        {
            if (!this._DependingPaths.Contains(path))
            {
                this._DependingPaths.Add(path);
            }
        }

        public void ParentCompleted(ISyncHandleAction action)
        {
            this._DependingPaths.Remove(action.Handler.CompareEvent.Event.Path);
        }

        public void OnChildCompleted(ISyncHandleActionBeforeParent action, bool succeed)
        {
            // Detaches this handler from the child first, whatever the outcome; a failed child's
            // path stays counted.
            action.completed -= new CompleteAction(OnChildCompleted);
            if (!succeed)
            {
                return;
            }
            this._DependingPaths.Remove(action.Handler.CompareEvent.Event.Path);

        }

        public void LinkChild(ISyncHandleActionBeforeParent action)
        {
            this.Linked = true;
            // Added without the duplicate check AddDepeningPath uses; List.Remove drops one
            // occurrence per call.
            this._DependingPaths.Add(action.Handler.CompareEvent.Event.Path);
            action.AddToChildActions(this);
        }
    }
}
