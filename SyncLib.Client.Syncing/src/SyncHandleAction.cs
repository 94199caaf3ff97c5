/*
 * Base sync action that runs its handler and then hands each linked child action to the
 * controller's queue for the same sync id. Children reach _ChildActions through LinkToParent or
 * subclasses; after the handler finishes or fails, HandleChildActions queues the ready ones with
 * this action as caller and empties the list. A cancellation seen after the run suppresses that
 * dispatch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Logging;
using DaldeNor;
using SyncLib.Client.Syncing;

namespace SyncLib.Client.Syncing
{
    public abstract class SyncHandleAction : ISyncHandleAction
    {
        private static readonly ILog _Log = LogManager.GetClassLogger(typeof(SyncHandleAction));

        public ISyncHandler Handler { get; private set; }
        public bool Linked { get; set; }
        public Guid UniqueId { get; private set; }

        private CancellationToken _Token;

        /// <summary>
        /// Filled while linking and emptied by HandleChildActions, so each child is offered at most
        /// once per parent run.
        /// </summary>
        protected List<ISyncHandleAction> _ChildActions = new List<ISyncHandleAction>();
        #region Constructor / Initialize

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncHandleAction"/> class.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public SyncHandleAction(ISyncHandler handler, CancellationToken token)
        {
            this.Handler = handler;
            _Token = token;
            this.UniqueId = handler.UniqueId;
        }
        #endregion Constructor / Initialize

        #region Methods

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public virtual async Task Execute()
        {

            try
            {
                await Handler.Run();
                // Once the token is cancelled, children are not queued even though the handler
                // ran.
                if (_Token.IsCancellationRequested) return;
                HandleChildActions(this, true);
            }
            catch (Exception ex)
            {

                // A failed run still releases its children, queued as after success; the exception
                // is logged and not rethrown, so the queue worker sees a normal return.
                if (_Token.IsCancellationRequested) return;
                    HandleChildActions(this, false);
 

                _Log.Debug("[EXECUTE HANDLER] Error=" + ex.Message);
            }
        }

        public virtual async Task Execute(ISyncHandleAction callingAction)
        {

            try
            {
                await Handler.Run();
                if (_Token.IsCancellationRequested) return;
                HandleChildActions(this, true);
            }
            catch (Exception ex)
            {
                if (_Token.IsCancellationRequested) return;
                    HandleChildActions(this, false);
                

                _Log.Debug("[EXECUTE HANDLER] Error=" + ex.Message);
            }
        }
        #endregion Methods

        /// <summary>
        /// A child that waits on several paths is told this parent completed and is queued only
        /// once its DependingPathCount is 0 and its handler is idle; any other child is queued
        /// whenever its handler is idle.
        /// </summary>
        public void HandleChildActions(ISyncHandleAction action, bool success)
        {
            _ChildActions.ForEach(a =>
            {
                if (a is ISyncHandleActionAfterChildren)
                {
                    var possibleParent = a as ISyncHandleActionAfterChildren;
                    possibleParent.ParentCompleted(action);
                    if (possibleParent.DependingPathCount == 0 && !possibleParent.Handler.IsBusy)
                    {
                        // Execute always passes this, so from there the caller-carrying overload
                        // is used and the worker later runs Execute(this) on the child.
                        if (action == null)
                        {
                            AsyncHandlerQueueController.Instance.AddAction(this.Handler.SyncId, a);
                        }
                        else
                        {
                            AsyncHandlerQueueController.Instance.AddAction(this.Handler.SyncId, a, action);
                        }
                    }
                }
                else
                {
                    if (!a.Handler.IsBusy)
                    {
                        if (action == null)
                        {
                            AsyncHandlerQueueController.Instance.AddAction(this.Handler.SyncId, a);
                        }
                        else
                        {
                            AsyncHandlerQueueController.Instance.AddAction(this.Handler.SyncId, a, action);
                        }
                    }
                }
            }
            );
            _ChildActions.Clear();
        }

        /// <summary>
        /// Called on the parent with the child: marks the child Linked so the linker drops it from
        /// the top-level list, and stores it to be queued when this action runs.
        /// </summary>
        public void LinkToParent(IDirectorySyncHandleAction action)
        {
            action.Linked = true;
            _ChildActions.Add(action);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Seed 44 and multiplier 8 in unchecked arithmetic, so overflow wraps instead of
                // throwing.
                int hash = 44;
                hash = (hash * 8) + (this.Handler == null ? 0 : this.Handler.GetHashCode());
                hash = (hash * 8) + (this._Token.GetHashCode());
                hash = (hash * 8) + (this.UniqueId.GetHashCode());

                return hash;
            }
        }

    }
}
