/*
 * Turns an incoming workspace-updated message into a static .NET event, then acknowledges the
 * message with OK.
 */
using System;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using Sync.Messaging.Messages.Action.Event;


namespace SyncLib.Messaging.Messages.Action.Event
{
    public class WorkspaceUpdated : EventAction<Sync.Messaging.Messages.Events.Event.WorkspaceUpdated>
    {
        /// <summary>
        /// Static, so one subscription receives the events raised by every instance.
        /// </summary>
        public static event EventHandler<WorkspaceUpdatedEventArgs> OnWorkspaceUpdated;

        public WorkspaceUpdated(SyncClient client, Sync.Messaging.Messages.Events.Event.WorkspaceUpdated message) : base(client, message)
        {
        }

        public override IResponseMessage Start()
        {
            // Handlers run synchronously before the ACK is built; a throwing handler stops Start
            // from returning it.
            OnWorkspaceUpdated?.Invoke(this, new WorkspaceUpdatedEventArgs(Request));
            // Echoes the request's ID.
            return new ACK(Request.ID, ResponseCode.OK);
        }
    }
}
