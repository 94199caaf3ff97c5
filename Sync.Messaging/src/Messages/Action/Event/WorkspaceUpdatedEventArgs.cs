using Sync.Messaging.Messages.Events.Event;

namespace Sync.Messaging.Messages.Action.Event
{
    /// <summary>
    /// Notify Subscribers that a workspace has been updated.
    /// </summary>
    public class WorkspaceUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the Workspace Updated message.
        /// </summary>
        public WorkspaceUpdated Message
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="message">
        /// Message containing the workspace update
        /// </param>
        public WorkspaceUpdatedEventArgs(WorkspaceUpdated message)
        {
            Message = message;
        }
    }
}
