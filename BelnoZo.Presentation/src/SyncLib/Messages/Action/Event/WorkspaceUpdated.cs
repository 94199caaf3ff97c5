/*
 * Handles a workspace-updated event by looking up the workspace by the name in the message and
 * syncing it when it is known and online.
 */
using System;
using Messaging;
using Messaging.Messages;
using Messaging.Messages.Action;
using Messaging.Messages.Events;
using Messaging.Messages.Events.Event;
using BelnoZo.Presentation;
using BelnoZo.Business;

namespace SyncLib.Messages.Action.Event
{
    public class WorkspaceUpdated : EventAction
    {
        private Messaging.Messages.Events.Event.WorkspaceUpdated WorkspaceUpdatedMessage { get; set; }

        public WorkspaceUpdated(SyncClient pClient, EventMessage pMessage)
            : base(pClient, pMessage)
        {
            // The cast uses as, so an event message of any other type leaves this property null.
            WorkspaceUpdatedMessage = pMessage as Messaging.Messages.Events.Event.WorkspaceUpdated;
        }

        public override void Start()
        {
            Workspace lWorkspace = WorkspaceFactory.getInstance().getByName(WorkspaceUpdatedMessage.WorkspaceName);
            // Events for unknown workspaces, or for workspaces that are not online, are ignored
            // without logging.
            if (lWorkspace != null && lWorkspace.ConnectStatus == WorkspaceConnectState.Online)
            {
                Base.Log.InfoFormat("WorkspaceUpdated event received for {0}: schedule Sync", lWorkspace.Label);
                Syncer.sync(lWorkspace);
            }
        }
    }
}
