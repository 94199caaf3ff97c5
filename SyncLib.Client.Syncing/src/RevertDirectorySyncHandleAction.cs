/*
 * Directory revert action gated on linked child actions. LinkChild stores each child's path in
 * _DependingPaths and adds this action to the child's child list. ParentCompleted, a successful
 * OnChildCompleted and Execute(callingAction) each remove one path. Execute(callingAction) runs
 * the base work only when the list is then empty, whereas Execute() runs unconditionally. Both
 * overloads signal completed with true or false and rethrow failures.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Client.Syncing
{
    public class RevertDirectorySyncHandleAction : DirectorySyncHandleAction, ISyncHandleActionBeforeParent, ISyncHandleActionAfterChildren
    {
        public event CompleteAction completed;
        private System.Collections.Generic.List<string> _DependingPaths = new System.Collections.Generic.List<string>();
        public int DependingPathCount { get { return _DependingPaths.Count; } }

        public RevertDirectorySyncHandleAction(ISyncHandler handler, CancellationToken token) : base(handler, token)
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

        public async override Task Execute(ISyncHandleAction callingAction)
        {
            try
            {
                _DependingPaths.Remove(callingAction.Handler.CompareEvent.Event.Path);
                // With paths x and y recorded, a call from x leaves y and returns quietly without
                // raising completed; a later call from y empties the list and runs the base
                // Execute().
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
        /// <summary>
        /// Ignores a path already present, unlike LinkChild, which appends every time.
        /// </summary>
        public void AddDepeningPath(string path)
        {
            if (!this._DependingPaths.Contains(path))
            {
                this._DependingPaths.Add(path);
            }
        }

        /// <summary>
        /// Removes the parent action's path, with the same effect on the count as a child
        /// finishing.
        /// </summary>
        public void ParentCompleted(ISyncHandleAction action)
        {
            this._DependingPaths.Remove(action.Handler.CompareEvent.Event.Path);
        }

        public void OnChildCompleted(ISyncHandleActionBeforeParent action, bool succeed)
        {
            // The child's subscription is dropped before the outcome is checked; on failure the
            // child's path stays in the list and keeps the revert waiting.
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
            this._DependingPaths.Add(action.Handler.CompareEvent.Event.Path);
            action.AddToChildActions(this);
        }
    }
}
