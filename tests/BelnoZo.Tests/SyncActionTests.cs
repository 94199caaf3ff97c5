/*
 * Checks that a workspace-update event pushed over an in-memory connection reaches the matching
 * action. The action raises its static OnWorkspaceUpdated event and answers with a successful ACK
 * that carries the pushed message's ID. The constructor sets up class logging and loads the
 * action's message types before anything is received, so incoming bytes can be mapped to message
 * classes.
 */
using System.Collections.Generic;
using System.Reflection;
using Logging.NLog;
using Messaging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using Sync.Messaging.Enum;
using Sync.Messaging.Messages.Action.Event;
using Xunit;
using WorkspaceUpdatedAction = SyncLib.Messaging.Messages.Action.Event.WorkspaceUpdated;
using WorkspaceUpdatedEvent = Sync.Messaging.Messages.Events.Event.WorkspaceUpdated;

namespace BelnoZo.Tests
{
    /// <summary>Server-to-client actions: SyncLib.Messaging.Messages.Action.Event (032), Sync.Messaging.Messages.Action (039).</summary>
    public class SyncActionTests
    {
        public SyncActionTests()
        {
            Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            // Loads the message classes of the action's assembly; without them the pushed event
            // could not be turned into the action class.
            new MessageProvider().Load(new List<AssemblyName> { typeof(WorkspaceUpdatedAction).Assembly.GetName() });
        }

        [Fact]
        public void Pushed_workspace_update_raises_OnWorkspaceUpdated_and_is_acknowledged()
        {
            var connection = new MessagingTests.MemoryConnection();
            var client = new SyncClient(connection) { ConnectionInfo = new Connection.Client.ConnectionInfo() };
            // Routes every received message to MessageHandler, which runs the action and sends its
            // reply back through the same connection.
            client.MessageReceived += async (c, m) => await MessageHandler.Handle(c, m);
            WorkspaceUpdatedEventArgs raised = null;
            System.EventHandler<WorkspaceUpdatedEventArgs> handler = (s, e) => raised = e;
            // OnWorkspaceUpdated is static, so the handler is removed in finally to keep it from
            // firing in other tests.
            WorkspaceUpdatedAction.OnWorkspaceUpdated += handler;
            try
            {
                var pushed = new WorkspaceUpdatedEvent("ws", WorkspaceUpdatedType.Lock, "docs/a.txt", "other-pc");
                connection.Receive(pushed);
                // The reply is the next message the connection sent after receiving the pushed
                // event.
                var ack = Assert.IsType<ACK>(connection.NextSent());
                Assert.Equal((pushed.ID, ResponseCode.Success), (ack.ID, ack.Status));
                Assert.Equal(("ws", "docs/a.txt"), (raised.Message.WorkspaceName, raised.Message.Path));
            }
            finally
            {
                WorkspaceUpdatedAction.OnWorkspaceUpdated -= handler;
            }
        }
    }
}
