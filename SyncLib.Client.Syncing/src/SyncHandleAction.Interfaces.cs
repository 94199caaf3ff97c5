using System.Threading.Tasks;
using IO.Path;
using Logging;
using Messaging.Enum;
using SyncLib.DB.Models;
using Sync.Utilities;
using DaldeNor;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Wraps a handler for execution within a tree of parent and child actions.
    /// </summary>
    public interface ISyncHandleAction : IIdentifiable
    {
        ISyncHandler Handler { get; }
        bool Linked { get; set; }

        Task Execute();
        /// <summary>
        /// The overload with a calling action lets a parent or child start this action.
        /// </summary>
        Task Execute(ISyncHandleAction callingAction);

        /// <summary>
        /// Links the current action to the parent action.
        /// </summary>
        /// <param name="action">Parent action</param>
        void LinkToParent(IDirectorySyncHandleAction action);
    }

    /// <summary>
    /// An action that must wait until the actions below it have finished.
    /// </summary>
    public interface ISyncHandleActionAfterChildren : ISyncHandleAction, IIdentifiable
    {
        /// <summary>
        /// Get the amount of dependening path. Usefull to determine the progress towards the parent action.
        /// </summary>
        int DependingPathCount { get; }

        /// <summary>
        /// A callback called from the parent action. Use this function to 
        /// proceed: start sending/receiving, actually code should move to 
        /// another action => SyncHandleActionFile(eventInfo, parent) and run
        /// the file action
        /// </summary>
        void ParentCompleted(ISyncHandleAction action);

        void AddDepeningPath(string path);

        /// <summary>
        /// succeed tells this action whether the child finished without error.
        /// </summary>
        void OnChildCompleted(ISyncHandleActionBeforeParent action, bool succeed);

        /// <summary>
        /// Links a child action before parent to this action with virtual directory as parent. This is a special case because
        /// the virtual directory is a fake and we don't actually send the event.
        /// Incoming Virtual directory is a fake action, so we don't do anything with it just keep track of completion.
        /// </summary>
        /// <param name="action">Child action</param>
        void LinkChild(ISyncHandleActionBeforeParent action);
    }

    /// <summary>
    /// Raised by a child action when it finishes, with a flag for success.
    /// </summary>
    public delegate void CompleteAction(ISyncHandleActionBeforeParent action, bool succeed);

    /// <summary>
    /// An action that must finish before its parent can run; it raises completed to notify the
    /// parent.
    /// </summary>
    public interface ISyncHandleActionBeforeParent : ISyncHandleAction, IIdentifiable
    {
        event CompleteAction completed;

        void AddToChildActions(ISyncHandleActionBeforeParent action);
    }

    public delegate void MovedAction(ISyncHandleAction action, bool succeed);

    /// <summary>
    /// An action that moves a path and raises Moved when done.
    /// </summary>
    public interface ISyncHandleActionMoved : ISyncHandleAction, IIdentifiable
    {
        event MovedAction Moved;
    }

    /// <summary>
    /// An action that waits for moves on the paths it is locked on.
    /// </summary>
    public interface ISyncHandleActionDependsOnMove : ISyncHandleAction, IIdentifiable
    {
        /// <summary>
        /// Each locked path must see OnMoved before this action proceeds.
        /// </summary>
        void AddMoveLocks(string path);

        void OnMoved(ISyncHandleActionMoved path);

        void LinkAsMove(ISyncHandleActionBeforeParent action);
    }
}
