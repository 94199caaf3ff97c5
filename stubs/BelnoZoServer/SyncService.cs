// Stand-in for the BelnoZo sync server (`wss://host:port/api/storage/SyncServer`), which no registry serves: one
// binary websocket frame per message in the project's own envelope (Messaging.MessageFactory), each accepted socket
// wrapped in the project's SyncClient, replies matched by message id. Uploads are pulled: on UpdateNode of a file the
// server asks the client for its bytes with FileDataRequest (TaskID = sync id, stop exclusive, 10 MB parts), stores
// them and then ACKs; other subscribed locations get a WorkspaceUpdated event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Connection;
using Connection.Client;
using IO;
using Messaging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;
using Sync.Messaging.Enum;
using Sync.Messaging.Objects;
using Sync.Node;
using Sync.Utilities;
using WebSocketSharp;
using WebSocketSharp.Server;
using Req = Sync.Messaging.Messages.Request;
using Resp = Sync.Messaging.Messages.Response;
using Events = Sync.Messaging.Messages.Events;

namespace BelnoZoServer
{
    /// <summary>One accepted websocket, the connection under a server-side SyncClient.</summary>
    public class SyncSocket : WebSocketBehavior, IClientConnection
    {
        private readonly SyncService service;
        private readonly Guid id = Guid.NewGuid();
        public SyncClient Client { get; private set; }
        public Guid Location { get; private set; }
        public Account Account;
        public readonly HashSet<(string Workspace, string Path)> Subscriptions = new HashSet<(string, string)>();

        public SyncSocket(SyncService service) => this.service = service;

        Guid IClientConnection.ID => id;
        public IPAddress IP => Context.UserEndPoint.Address;
#pragma warning disable CS0067 // an accepted connection is connected from the start
        public event Connection.ConnectionHandler Connected;
#pragma warning restore CS0067
        public event DisconnectedEventHandler Disconnected;
        public event DataTransfer DataReceived;
        public event ConnectionError Error;
        public ConnectionStatus GetStatus() => State == WebSocketState.Open ? ConnectionStatus.Open : ConnectionStatus.Closed;
        public void Close() => Sessions.CloseSession(ID);
        public void Connect(ConnectionInfo connectionInfo) => throw new NotSupportedException("This end was accepted, not connected.");
        void IClientConnection.Send(byte[] pData) => Send(pData);

        protected override void OnOpen()
        {
            Location = Guid.TryParse(Context.Headers["x-Location-Id"], out var location) ? location : Guid.Empty;
            Version.TryParse(Context.Headers["x-Client-Version"] ?? "", out var version);
            Client = new SyncClient(this)
            {
                ConnectionInfo = new ConnectionInfo { LocationId = Location, LocationName = Context.Headers["x-Location-Name"], ClientVersion = version }
            };
            Client.MessageReceived += (c, m) => service.Handle(this, m);
            service.Add(this);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsBinary)
                DataReceived?.Invoke(this, e.RawData);
        }

        protected override void OnClose(CloseEventArgs e)
        {
            service.Remove(this);
            Disconnected?.Invoke(this, e.Reason);
        }

        protected override void OnError(WebSocketSharp.ErrorEventArgs e) => Error?.Invoke(this, new Connection.ErrorEventArgs(e.Exception, e.Message));

        public bool Follows(string workspace, string path)
        {
            lock (Subscriptions)
                return Subscriptions.Any(s => s.Workspace == workspace && (s.Path == "" || path == s.Path || path.StartsWith(s.Path + "/")));
        }
    }

    public class SyncService
    {
        private const long PartSize = 10 * 1024 * 1024;
        private readonly Store store;
        private readonly List<SyncSocket> sockets = new List<SyncSocket>();

        public SyncService(Store store) => this.store = store;

        public void Add(SyncSocket socket) { lock (sockets) sockets.Add(socket); }

        public void Remove(SyncSocket socket) { lock (sockets) sockets.Remove(socket); }

        /// <summary>Answers every request but a notification; a failure answers with its status.</summary>
        public async void Handle(SyncSocket socket, IRequestMessage message)
        {
            if (message == null || message is Messaging.Notification.INotificationMessage)
                return;
            IResponseMessage reply;
            try
            {
                reply = await Answer(socket, message);
            }
            catch (Exception e)
            {
                Console.WriteLine($"{message.Name} from {socket.Location}: {e.Message}");
                reply = MessageFactory.GetResponseMessage((RequestMessage)message, (e as SyncException)?.Code ?? ResponseCode.Error);
            }
            reply.ID = message.ID;
            try
            {
                socket.Client.Send(reply);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Reply to {message.Name} not sent: {e.Message}");
            }
        }

        private static Sync.Shared.Messaging.Messages.Objects.Lock Lock(string workspace, PathLock l) =>
            new Sync.Shared.Messaging.Messages.Objects.Lock(workspace, l.Email, l.Path, l.Expiry, l.Location.ToString());

        private async Task<IResponseMessage> Answer(SyncSocket socket, IRequestMessage message)
        {
            var id = message.ID;
            if (message is Req.Auth auth)
            {
                lock (store.Gate)
                    socket.Account = store.ByToken(auth.Token);
                return new ACK(id, socket.Account == null ? ResponseCode.AuthenticationFailed : ResponseCode.Success);
            }
            if (message is Messaging.Request.Echo echo)
                return new Messaging.Response.Echo(id, ResponseCode.Success, echo.Text);
            var account = socket.Account ?? throw new SyncException(ResponseCode.UnAuthorized, "Not authenticated");
            switch (message)
            {
                case Req.Logout logout:
                    lock (store.Gate)
                        if (store.ByToken(logout.Token) == account)
                            store.Tokens.Remove(logout.Token);
                    return new ACK(id, ResponseCode.Success);
                case Events.Subscribe.WorkspaceUpdated subscribe:
                    lock (store.Gate)
                        Workspace(account, subscribe.WorkspaceName);
                    lock (socket.Subscriptions)
                        socket.Subscriptions.Add((subscribe.WorkspaceName, Store.Norm(subscribe.Path)));
                    return new ACK(id, ResponseCode.Success);
                case Events.UnSubscribe.WorkspaceUpdated unsubscribe:
                    lock (socket.Subscriptions)
                        socket.Subscriptions.Remove((unsubscribe.WorkspaceName, Store.Norm(unsubscribe.Path)));
                    return new ACK(id, ResponseCode.Success);
                case Req.GetLocks getLocks:
                    lock (store.Gate)
                        return new Resp.GetLocks(id, Workspace(account, getLocks.WorkspaceName).Locks.Values.Select(l => Lock(getLocks.WorkspaceName, l)).ToList());
                case Req.GetLock getLock:
                    lock (store.Gate)
                        return Workspace(account, getLock.WorkspaceName).Locks.TryGetValue(Store.Norm(getLock.Path), out var held)
                            ? new Resp.GetLock(id, Lock(getLock.WorkspaceName, held)) : new Resp.GetLock(id, ResponseCode.NodeNotFound);
                case Req.SyncRequest request:
                    lock (store.Gate)
                    {
                        var ws = Workspace(account, request.WorkspaceName);
                        var access = store.PermissionOf(ws, account).Access;
                        var allowed = access == "ReadWrite" || access == "ReadOnly" || access == "PreviewOnly";
                        var session = new SyncSession { Account = account, Workspace = ws, Location = socket.Location, Delivered = ws.Changes.LastOrDefault()?.Seq ?? 0 };
                        if (allowed)
                            store.Sessions[session.Id] = session;
                        var first = !store.Confirmed.ContainsKey((ws.Name, socket.Location));
                        return new Resp.SyncRequest(id, ResponseCode.Success, session.Id.ToString(), allowed, allowed ? null : "Access " + access)
                        {
                            TransferType = TransferType.Binary, FullSyncRequired = first, FullSyncRequiredReason = first ? "First sync of this location" : null
                        };
                    }
                case Req.GetNewEvents getEvents:
                    lock (store.Gate)
                    {
                        var session = Session(socket, getEvents.TaskID);
                        store.Confirmed.TryGetValue((session.Workspace.Name, session.Location), out var from);
                        var changes = session.Workspace.Changes.Where(c => c.Seq > from).ToList();
                        session.Delivered = changes.LastOrDefault()?.Seq ?? from;
                        return new Resp.GetNewEvents(id, ResponseCode.Success, changes.Where(c => c.Location != session.Location).Select(c => new EventDto
                        {
                            Path = c.Path, NodeType = c.NodeType, EventType = c.EventType, LocationId = c.Location.ToString(), Created = c.Created
                        }).ToList());
                    }
                case Req.SetGetEventsConfirmation confirm:
                    lock (store.Gate)
                    {
                        var session = Session(socket, confirm.TaskID);
                        var key = (session.Workspace.Name, session.Location);
                        store.Confirmed[key] = Math.Max(session.Delivered, store.Confirmed.TryGetValue(key, out var had) ? had : 0);
                    }
                    return new ACK(id, ResponseCode.Success);
                case Req.GetNodes getNodes:
                    lock (store.Gate)
                    {
                        var ws = Session(socket, getNodes.TaskID).Workspace;
                        return new Resp.GetNodes { ID = id, Nodes = getNodes.Paths.Select(p => Info(ws, p)).ToList() };
                    }
                case Req.GetFileHash getHash:
                    lock (store.Gate)
                    {
                        var ws = Session(socket, getHash.TaskID).Workspace;
                        return new Resp.GetNodes { ID = id, Nodes = getHash.Paths.Select(p => Info(ws, p)).Where(n => n?.Type == NodeType.File).ToList() };
                    }
                case Sync.Messaging.Request.GetChildNodes getChildren:
                    lock (store.Gate)
                    {
                        var ws = Session(socket, getChildren.TaskID).Workspace;
                        var parents = new HashSet<string>(getChildren.Paths.Select(Store.Norm));
                        return new Resp.GetNodes { ID = id, Nodes = ws.Nodes.Keys.Where(k => parents.Contains(Store.Parent(k))).OrderBy(k => k).Select(k => Info(ws, k)).ToList() };
                    }
                case Req.UpdateNode update:
                {
                    SyncSession session;
                    var node = update.Node;
                    var path = Store.Norm(node.Path);
                    lock (store.Gate)
                    {
                        session = Writable(socket, update.TaskID);
                        if (node.Type == NodeType.File && session.Workspace.Size + node.Size > store.QuotaMB * 1024 * 1024)
                            throw new SyncException(ResponseCode.QuotaExceeded, "Workspace quota exceeded");
                    }
                    byte[] data = null;
                    string hash = null;
                    if (node.Type == NodeType.File)
                    {
                        data = await Pull(socket, session, path, node.Size);
                        hash = HashCalculator.CalculateHashForByteData(data);
                        if (!string.IsNullOrEmpty(node.Hash) && node.Hash != hash)
                            throw new SyncException(ResponseCode.VerificationFailed, "Hash of the received data differs");
                    }
                    ResponseCode code;
                    lock (store.Gate)
                        code = store.Put(session.Workspace, path, node.Type, node.Ctime, node.Mtime, data, hash, session.Location);
                    if (code == ResponseCode.Success)
                        Push(session, path);
                    return new ACK(id, code);
                }
                case Req.Delete delete:
                {
                    SyncSession session;
                    var path = Store.Norm(delete.RelativePath);
                    ResponseCode code;
                    lock (store.Gate)
                    {
                        session = Writable(socket, delete.TaskID);
                        code = store.Remove(session.Workspace, path, delete.NodeType, session.Location);
                    }
                    if (code == ResponseCode.Success)
                        Push(session, path);
                    return new ACK(id, code);
                }
                case Req.FileDataRequest dataRequest:
                    lock (store.Gate)
                    {
                        var ws = Session(socket, dataRequest.TaskID).Workspace;
                        if (!ws.Nodes.TryGetValue(Store.Norm(dataRequest.RelativePath), out var file) || file.Type != NodeType.File)
                            throw new SyncException(ResponseCode.FileNotFound, dataRequest.RelativePath);
                        var start = Math.Min(Math.Max(0, dataRequest.StartByte), file.Data.Length);
                        var stop = Math.Min(Math.Max(start, dataRequest.StopByte), file.Data.Length);
                        var bytes = new byte[stop - start];
                        Array.Copy(file.Data, start, bytes, 0, bytes.Length);
                        return new Resp.FileDataRequest(id, ResponseCode.Success, bytes);
                    }
                case Req.SyncReport report:
                    lock (store.Gate)
                    {
                        var session = Session(socket, report.TaskID);
                        store.Sessions.Remove(session.Id);
                        Console.WriteLine($"SyncReport {session.Workspace.Name} from {session.Location}: {report.SyncResult} {report.SyncType}, {report.Problems?.Count ?? 0} problems");
                        return new Resp.SyncReport(id, ResponseCode.Success, (DateTime.UtcNow - session.Workspace.LastChange).TotalSeconds);
                    }
                default:
                    throw new SyncException(ResponseCode.Error, "Not served: " + message.Name);
            }
        }

        private Workspace Workspace(Account account, string name)
        {
            var ws = store.ByName(name) ?? throw new SyncException(ResponseCode.WorkspaceNotFound, name);
            return store.PermissionOf(ws, account) != null ? ws : throw new SyncException(ResponseCode.UnAuthorized, name);
        }

        private SyncSession Session(SyncSocket socket, Guid syncId)
        {
            if (!store.Sessions.TryGetValue(syncId, out var session))
                throw new SyncException(ResponseCode.SyncNotFound, syncId.ToString());
            return session.Account == socket.Account ? session : throw new SyncException(ResponseCode.UnAuthorized, syncId.ToString());
        }

        private SyncSession Writable(SyncSocket socket, Guid syncId)
        {
            var session = Session(socket, syncId);
            return store.PermissionOf(session.Workspace, session.Account)?.Access == "ReadWrite" ? session
                : throw new SyncException(ResponseCode.REFUSED_DENIED, session.Workspace.Name);
        }

        private static JsonNodeInfo Info(Workspace ws, string path)
        {
            path = Store.Norm(path);
            if (path == "")
                return new JsonNodeInfo { Path = "", Hash = "", Type = NodeType.Directory };
            return ws.Nodes.TryGetValue(path, out var n)
                ? new JsonNodeInfo { Path = n.Path, Ctime = n.Ctime, Mtime = n.Mtime, Hash = n.Hash, Size = n.Data.Length, Type = n.Type }
                : null;
        }

        private static async Task<byte[]> Pull(SyncSocket socket, SyncSession session, string path, long size)
        {
            var data = new byte[size];
            for (long start = 0; start < size; start += PartSize)
            {
                var stop = Math.Min(size, start + PartSize);
                var part = await socket.Client.Request<Resp.FileDataRequest>(new Req.FileDataRequest(session.Id, path, start, stop, session.Workspace.Name));
                if (part.Data?.Length != stop - start)
                    throw new SyncException(ResponseCode.FileContentDifferent, $"{path}: asked for {stop - start} bytes, got {part.Data?.Length}");
                Array.Copy(part.Data, 0, data, start, part.Data.Length);
            }
            return data;
        }

        private void Push(SyncSession session, string path)
        {
            List<SyncSocket> targets;
            lock (sockets)
                targets = sockets.Where(s => s.Location != session.Location && s.Follows(session.Workspace.Name, path)).ToList();
            foreach (var target in targets)
                target.Client.RaiseEvent(new Events.Event.WorkspaceUpdated(session.Workspace.Name, WorkspaceUpdatedType.DataUpdated, path, session.Location.ToString()));
        }
    }
}
