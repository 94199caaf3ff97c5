/*
 * Wraps one sync connection in either of two roles. Connect opens an outgoing connection from
 * ConnectionFactory and hooks it up in AddClientEvents; the constructor that takes an
 * IClientConnection adopts one that is already open. Both routes pass raw bytes to
 * HandleDataReceived, which builds a message and handles it on a task. Pings get a Pong, responses
 * complete pending requests through the RequestManager, and other messages raise MessageReceived.
 * Request registers a MessageSender under the message ID before sending so the response path can
 * find it; Close tears down whichever connection exists and raises Disconnected.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Connection;
using Connection.Client;
using Logging;
using Messaging.Event;
using Messaging.Request;
using Messaging.Response;
using DaldeNor;

namespace Messaging.Client
{
    public delegate void ConnectionHandler(ISyncClient pClient);

    public delegate void MessageReceived(ISyncClient pClient, IRequestMessage pMessage);

    /// <summary> Handles data transfers and calling of remote methods. </summary>
    public class SyncClient : ISyncClient
    {
        private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Set only by the constructor that takes a connection, whereas _objClient is set only by
        /// Connect; Send writes to whichever is non-null, and Close nulls both.
        /// </summary>
        protected IClientConnection _objServer;
        protected IClientConnection _objClient;

        /// <summary> Id of this client. Not used in the messaging API! </summary>
        public Guid ID
        {
            get { return _gidID; }
        }

        /// <summary>
        /// Fixed per instance and independent of ID.
        /// </summary>
        public Guid Unique { get; } = Guid.NewGuid();

        public string HostName { get; set; } = "";

        public ConnectionInfo ConnectionInfo { get; set; }

        public AuthContext AuthContext { get; private set; }

        private readonly IRequestManager requestManager = new RequestManager();

        public int CurrentRequestCount => requestManager.CurrentRequestCount;

        public int Port { get; set; }

        /// <summary>
        /// Close uses this to log the client's lifetime. It stays DateTime.MinValue when the
        /// adopting constructor bails out early, so that Close skips the lifetime text.
        /// </summary>
        protected DateTime _creationTime;

        private ConnectionStatus _enuStatus = ConnectionStatus.Closed;

        public IPAddress ClientIP { get; private set; }

        public ConnectionStatus Status
        {
            get => _enuStatus;
            // Logs every assignment, including a repeated Closed from several Close calls.
            private set
            {
                Log.Info("Client " + ID + ": status " + value);
                _enuStatus = value;
            }
        }

        public event ConnectionHandler Connected;

        public event ConnectionHandler Disconnected;

        public event ConnectionHandler ClientInfoChanged;

        public event MessageReceived MessageReceived;
        /// <summary>
        /// Protected and not readonly, so derived classes can replace the ID that the ID property
        /// returns.
        /// </summary>
        protected Guid _gidID = Guid.NewGuid();

        /// <summary>
        /// Used for the outgoing role: no connection exists until Connect.
        /// </summary>
        public SyncClient()
        {
            AuthContext = new AuthContext(this);
            _creationTime = DateTime.Now;
        }

        /// <summary>
        /// Adopts a connection only if it reports Open and its IP can be read; otherwise it calls
        /// Close and returns, leaving Status Closed with no events wired. Events are subscribed
        /// last, so a rejected connection never feeds data in.
        /// </summary>
        public SyncClient(IClientConnection pConnection)
        {
            AuthContext = new AuthContext(this);
            Status = pConnection.GetStatus();
            if (Status != ConnectionStatus.Open)
            {
                Close();
                return;
            }

            try
            {
                ClientIP = pConnection.IP;
            }
            catch (Exception)
            {
                Close();
                return;
            }
            _objServer = pConnection;
            _objServer.Disconnected += ServerClientDisconnected;
            _objServer.DataReceived += ServerClientDataReceived;
            _objServer.Error += ServerClientError;

            _creationTime = DateTime.Now;
        }

        public void Connect(ConnectionInfo connectionInfo)
        {
            // Status becomes Open only later, in the Connected handler set up by AddClientEvents,
            // not when Connect returns.
            Status = ConnectionStatus.Opening;
            ConnectionInfo = connectionInfo;
            _objClient = ConnectionFactory.GetClient();
            // Events are wired before connecting so an early Connected or DataReceived is not
            // missed.
            AddClientEvents();
            try
            {
                Log.Info("Client " + ID + ": connecting...");
                _objClient.Connect(connectionInfo);
                // HostName and Port are recorded only if the connect call did not throw.
                HostName = connectionInfo.Hostname;
                Port = connectionInfo.Port;
            }
            catch (Exception e)
            {
                Log.Error("Client " + ID + ": connection failed");
                Log.Error(e);
                Close();
            }
        }

        /// <summary>
        /// Must run after _objClient is assigned. The Connected handler runs on a TaskRunner task,
        /// sets Open and then raises Connected, and closes the client if a subscriber throws.
        /// </summary>
        protected virtual void AddClientEvents()
        {
            if (_objClient == null)
            {
                throw new NullReferenceException("_objClient is null");
            }
            _objClient.Connected += bClient =>
            {
                var task = new Task(() =>
                {
                    try
                    {
                        Status = ConnectionStatus.Open;
                        Connected?.Invoke(this);
                    }
                    catch (Exception)
                    {
                        Log.Error("Client " + ID + ": failed sending ident info");
                        Close();
                    }
                });
                TaskRunner.Instance.RunTask("SyncClientBase_objClient.connected", task);
            };
            _objClient.Disconnected += LogClose;
            _objClient.DataReceived += (bClient, bData) =>
                                       {
                                           HandleDataReceived(bData);
                                       };
        }

        private void LogClose(IClientConnection pClient, string pReason)
        {
            // Unsubscribes itself first, so it runs once for a given connection even if the event
            // fires again.
            _objClient.Disconnected -= LogClose;
            Log.Info("Client " + ID + ": raised disconnected event: Close the connection. Reason: " + pReason);
            Close();
        }

        /// <summary> Closes the sync connection (unregister for server events). </summary>
        public void Close()
        {
            var sMessage = string.Format("Client {0} : closing client for host [{1}].", ID, HostName);
            // Skips the lifetime text when _creationTime was never set.
            if (_creationTime != DateTime.MinValue)
            {
                var span = DateTime.Now - _creationTime;
                sMessage += string.Format(" Client was alive for {0} days {1} hours {2} minutes {3} seconds."
                        , span.Days
                        , span.Hours
                        , span.Minutes
                        , span.Seconds);
            }
            Log.Info(sMessage);

            // Set before teardown, so a Request that fails during the close sees Closed and
            // reports Disconnect.
            Status = ConnectionStatus.Closed;
            try
            {
                // Nulling each field after closing it means a second Close raises no further
                // Disconnected; if both connections were set, Disconnected fires once for each.
                if (_objClient != null)
                {
                    _objClient.Close();
                    _objClient = null;
                    Disconnected?.Invoke(this);
                }
                if (_objServer != null)
                {
                    // Handlers are detached before closing so events raised by the closing
                    // connection no longer reach this client.
                    _objServer.Disconnected -= ServerClientDisconnected;
                    _objServer.DataReceived -= ServerClientDataReceived;
                    _objServer.Error -= ServerClientError;
                    _objServer.Close();
                    _objServer = null;
                    Disconnected?.Invoke(this);
                }
            }
            catch (Exception e)
            {
                Log.Error("Error occurred while trying to close Client " + ID + " \n    --> " + e.Message, e);
            }
        }

        private void ServerClientDisconnected(IClientConnection sender, string reason)
        {
            Close();
            Log.Info("Server raised clientDisconnected event: " + reason + ".");
        }

        private void ServerClientDataReceived(IClientConnection sender, byte[] pData)
        {
            HandleDataReceived(pData);
        }

        private void ServerClientError(IClientConnection sender, IErrorEventArgs pArgs)
        {
            Close();
            Log.Info("Server raised clientError event: Closed the connection. Error message: " + pArgs.Message);
        }

        /// <summary>
        /// Sends and awaits the typed response. Example: if Status is Closed on entry, the
        /// SyncException thrown inside the try is caught by the catch below, the ID is removed, the
        /// default branch logs it, and the same exception is rethrown.
        /// </summary>
        public async Task<T> Request<T>(RequestMessage pMessage, CancellationToken pCancellationToken = default) where T : IResponseMessage
        {
            var objMessageSender = new MessageSender(this, pMessage);
            // Registered before sending, so a response that arrives quickly still finds its
            // sender.
            requestManager.Add(pMessage.ID, objMessageSender);
            try
            {
                // if the connection was already closed (specifically with Sync) then reject this call outright...
                if (Status == ConnectionStatus.Closed)
                {
                    throw new SyncException(Enum.ResponseCode.Disconnect, nameof(SyncClient) + " is not connected prior to sending message " + pMessage.Name);
                }
                // Completes once NotifyResponse, on the receiving task, hands the response to this
                // sender.
                var result = await objMessageSender.Send(pCancellationToken);
                // Harmless if NotifyResponse already removed the entry; TryRemove then returns
                // false.
                requestManager.Remove(pMessage.ID);
                if (result.Status != Enum.ResponseCode.Success)
                {
                    Log.Error($"Something went wrong on the remote: {nameof(RequestMessage)} failed with ResponseCode: [{result.Status}] for message {pMessage}");
                    Log.Error(result.Message);
                    throw new SyncException(result.Status, $"{nameof(RequestMessage)} failed with ResponseCode: [{result.Status}] for message {pMessage}"
                            + $": {result.Message}");
                }
                // If the response is not a T, the cast throws, and the default branch logs and
                // rethrows it.
                return (T) result;
            }
            catch (Exception e)
            {
                // Every failure removes the pending entry, so CurrentRequestCount does not keep
                // counting failed requests.
                requestManager.Remove(pMessage.ID);
                switch (e)
                {
                    case AggregateException _:
                        var aex = e as AggregateException;
                        foreach (var ine in aex.InnerExceptions)
                        {
                            Log.Error("Request failed inner ex", ine);
                        }
                        var details = aex.LogFlatten();
                        Log.Error(details);
                        break;
                    // A NullReferenceException is turned into Disconnect when the client is
                    // Closed, or into Cancelled when it is still Open and the token was cancelled;
                    // otherwise it is rethrown unchanged.
                    case NullReferenceException _ when Status == ConnectionStatus.Closed:
                        var ex = new SyncException(Enum.ResponseCode.Disconnect, $"{nameof(SyncClient)} disconnected during {nameof(Request)} message: {pMessage.Name}");
                        throw ex;
                    case NullReferenceException _ when Status == ConnectionStatus.Open && pCancellationToken.IsCancellationRequested:
                        var exCancel = new SyncException(Enum.ResponseCode.Cancelled
                                , $"User clicked Disconnect during {nameof(Request)} message: {pMessage.Name} --> cancel sync");
                        throw exCancel;
                    case NullReferenceException _:
                        break;
                    default:
                        Log.Error("SYNC CLIENT EXCEPTION", e);
                        break;
                }
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Fire-and-forget: nothing is registered with the request manager, so a response carrying
        /// this message's ID finds no sender.
        /// </summary>
        public void RaiseEvent(EventMessage pMessage)
        {
            var mSender = new MessageSender(this, pMessage);
            mSender.Notify();
        }

        /// <summary>
        /// Forces the Json format only once ConnectionInfo is set; before that the message keeps
        /// its own format. With neither connection set, nothing is sent.
        /// </summary>
        public virtual void Send(IMessage pMessage)
        {
            if (ConnectionInfo != null)
            {
                pMessage.Format = Enum.MessageFormat.Json; //=serialized
            }
            var objData = pMessage.GetBytes();

            _objClient?.Send(objData);
            _objServer?.Send(objData);
        }

        /// <summary> Interprets the data package. </summary>
        /// <param name="pData">The content of the data package.</param>
        private void HandleDataReceived(byte[] pData)
        {
            // create the message
            var objMessage = MessageFactory.Create(pData);
            // Data that MessageFactory cannot turn into a message is dropped before any task is
            // created.
            if (objMessage == null)
            {
                Log.Warn("Received invalid message, ignoring...");
                return;
            }

            // now handle the message..
            var objActionTask = new Task(() =>
            {
                try
                {
                    // Pings are answered even before ConnectionInfo is set, with a Pong carrying
                    // the ping's ID.
                    if (objMessage is Ping)
                    {
                        Send(new Pong(objMessage.ID, Enum.ResponseCode.Success));
                        return;
                    }

                    // Every other message is ignored until ConnectionInfo is set, which in the
                    // adopting role means until a caller assigns it.
                    if (ConnectionInfo == null)
                    {
                        Log.Warn("Receiving message " + objMessage.Name + " while ClientInfo isn't set - Ignoring..");
                        return;
                    }

                    if (objMessage is ResponseMessage)
                    {
                        // Responses that match no pending request make NotifyResponse return false
                        // and are dropped.
                        requestManager.NotifyResponse(objMessage as ResponseMessage);
                    }
                    else
                    {
                        // The as-cast yields null for a message that is not an IRequestMessage, so
                        // subscribers then receive null.
                        MessageReceived?.Invoke(this, objMessage as IRequestMessage);
                    }
                }
                catch (Exception e)
                {
                    // Handler errors are logged and not propagated, so one bad message does not
                    // stop later ones.
                    Log.Error("Failed to process message", e);
                }
            }, TaskCreationOptions.LongRunning);
            var sMessageName = objMessage?.Name;
            TaskRunner.Instance.RunTask("SyncClientBase_HandleDataReceived_[" + sMessageName + "]", objActionTask);
        }
    }
}
