/*
 * Serialises sync requests, replies and events with GetBytes and rebuilds them with
 * MessageFactory.Create, checking that the type and the fields survive the trip. The constructor
 * loads the message classes from UpdateNode's assembly so the bytes can be turned back into those
 * classes. The second test checks which reply class MessageFactory.GetResponseMessage builds for a
 * given request and status code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Logging.NLog;
using Messaging;
using Messaging.Enum;
using Sync.Messaging;
using Sync.Messaging.Enum;
using Sync.Messaging.Objects;
using Sync.Node;
using Xunit;
using Req = Sync.Messaging.Messages.Request;
using Resp = Sync.Messaging.Messages.Response;

namespace BelnoZo.Tests
{
    public class SyncMessagingTests
    {
        public SyncMessagingTests()
        {
            Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            // Loads the message classes of the assembly holding the sync request and response
            // types, which the round trips below need.
            new MessageProvider().Load(new List<AssemblyName> { typeof(Req.UpdateNode).Assembly.GetName() });
        }

        /// <summary>
        /// RoundTrip serialises a message, has MessageFactory rebuild it from the bytes, asserts
        /// the result is exactly of type T and returns it typed for field checks.
        /// </summary>
        private static T RoundTrip<T>(IMessage message) => Assert.IsType<T>(MessageFactory.Create(message.GetBytes()));

        [Fact]
        public void Sync_requests_and_replies_round_trip_through_the_envelope()
        {
            var syncId = Guid.NewGuid();
            var update = RoundTrip<Req.UpdateNode>(new Req.UpdateNode { TaskID = syncId, Node = new JsonNodeInfo { Path = "a/b.txt", Mtime = 1700000000, Size = 3, Hash = "", Type = IO.NodeType.File } });
            Assert.Equal((syncId, "a/b.txt", 1700000000L, 3L, IO.NodeType.File), (update.TaskID, update.Node.Path, update.Node.Mtime, update.Node.Size, update.Node.Type));

            // The request is built with "a//b.txt" and read back as "a/b.txt", so the doubled
            // slash is collapsed along the way.
            var data = RoundTrip<Req.FileDataRequest>(new Req.FileDataRequest(syncId, "a//b.txt", 0, 10, "ws"));
            Assert.Equal(("a/b.txt", 0L, 10L), (data.RelativePath, data.StartByte, data.StopByte));
            var report = RoundTrip<Req.SyncReport>(new Req.SyncReport(syncId, "ws", SyncResult.PathsFailed, SyncType.PathSync, new List<SyncProblem> { new SyncProblem("locked", "a") }));
            Assert.Equal((SyncResult.PathsFailed, "locked"), (report.SyncResult, report.Problems[0].SyncError));

            // The fifth constructor argument is null, yet the rebuilt reply reports
            // TransferType.Uri.
            var sync = RoundTrip<Resp.SyncRequest>(new Resp.SyncRequest(Guid.NewGuid(), ResponseCode.Success, syncId.ToString(), true, null));
            Assert.Equal((syncId.ToString(), true, TransferType.Uri), (sync.SyncId, sync.Allowed, sync.TransferType));

            // The events reply is turned into JSON text here so that its enum encoding can be
            // inspected directly.
            var json = Encoding.UTF8.GetString(new Resp.GetNewEvents(Guid.NewGuid(), ResponseCode.Success, new List<EventDto> {
                new EventDto { Path = "x", NodeType = IO.NodeType.Directory, EventType = SyncLib.DB.EventType.Deleted, Created = 0 } }).GetBytes());
            // The node type is written by name under the key "nodeType", not as a number.
            Assert.Contains("\"nodeType\":\"Directory\"", json);
            // MessageFactory.Create builds the message from the edited text, and RoundTrip then
            // serialises and rebuilds it once more.
            var events = RoundTrip<Resp.GetNewEvents>(MessageFactory.Create(Encoding.UTF8.GetBytes(json)));
            // Created = 0 comes back as a creation stamp at the Unix epoch in UTC, and the event
            // type arrives as the string "Deleted".
            Assert.Equal(("x", "Deleted", (DateTime?)new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)), (events.Events[0].Path, events.Events[0].EventType, events.Events[0].CreationDstamp?.ToUniversalTime()));

            var locks = RoundTrip<Resp.GetLocks>(new Resp.GetLocks(Guid.NewGuid(), new List<Sync.Shared.Messaging.Messages.Objects.Lock> {
                new Sync.Shared.Messaging.Messages.Objects.Lock("ws", "a@b.c", "a", 1.5, "loc") }));
            // The GetLocks reply reports status OK even though no status was passed to its
            // constructor.
            Assert.Equal(("a@b.c", 1.5, ResponseCode.OK), (locks.Locks[0].Email, locks.Locks[0].Expiry, locks.Status));

            var pushed = RoundTrip<Sync.Messaging.Messages.Events.Event.WorkspaceUpdated>(
                new Sync.Messaging.Messages.Events.Event.WorkspaceUpdated("ws", WorkspaceUpdatedType.Lock, "a", "loc"));
            // A pushed workspace event travels as a Request-type message, while a subscription
            // travels as Subscribe.
            Assert.Equal((MessageType.Request, WorkspaceUpdatedType.Lock), (pushed.Type, pushed.UpdatedType));
            var subscribe = RoundTrip<Sync.Messaging.Messages.Events.Subscribe.WorkspaceUpdated>(new Sync.Messaging.Messages.Events.Subscribe.WorkspaceUpdated("ws", ""));
            Assert.Equal(MessageType.Subscribe, subscribe.Type);
        }

        [Fact]
        public void Status_reply_for_a_request_is_its_own_response_class_with_the_request_id()
        {
            var request = new Req.FileDataRequest(Guid.NewGuid(), "a", 0, 1, "ws");
            // For FileDataRequest the reply is the matching Resp.FileDataRequest class, carrying
            // the request's ID and the given status.
            var reply = Assert.IsType<Resp.FileDataRequest>(MessageFactory.GetResponseMessage(request, ResponseCode.Disconnect));
            Assert.Equal((request.ID, ResponseCode.Disconnect), (reply.ID, reply.Status));
            // For a Delete request a generic ACK is returned instead of a dedicated reply class.
            Assert.IsType<global::Messaging.Response.ACK>(MessageFactory.GetResponseMessage(new Req.Delete(Guid.Empty, "a", IO.NodeType.File, "ws"), ResponseCode.Error));
        }
    }
}
