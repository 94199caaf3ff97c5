/*
 * Creates, pools and reconnects ISyncClient connections by key. GetConnection serializes callers
 * per key and returns a pooled client or builds a new one over several attempts. It attaches a
 * one-shot Disconnected handler that forwards the event and, unless the close was requested,
 * starts a loop that rebuilds the connection every five minutes. CreateConnection blocks each
 * attempt on a wait handle kept in connectionSynchronization until the client's Connected or
 * Disconnected event fires. Deliberate closes are remembered by client ID in closedConnections, so
 * the handler can tell them from drops.
 */
using Connection.Events;
using Connection.Facotry;
using Connection.Providers;
using Logging;
using Messaging.Client;
using SSLTcpLib;
using SSLTcpLib.Proxy;
using System;
using System.Threading;
using System.Threading.Tasks;
using Connection.Data;
using System.Collections.Concurrent;
using Connection.Collection;

namespace Connection.Manager
{
    internal class PersistentConnectionManager : IPersistentConnectionManager
    {
        /// <summary>
        /// Connection attempts per GetConnection call.
        /// </summary>
        private static readonly int MAX_RETRIES = 5;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(PersistentConnectionManager));
        private bool disposed = false;

        public IConnectionFactory connectionFacory { get; private set; }
        public IProxySettingsProvider proxyProvider { get; private set; }
        public IClientInfoProvider clientInfoProvider { get; private set; }

        public bool IsConnectionCreationEnabled { get; private set; } = true;
        public event EventHandler<ConnectedEventArgs> Conected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Client ID to the handle its CreateConnection call waits on; an entry exists only during
        /// that wait.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, AutoResetEvent> connectionSynchronization = new ConcurrentDictionary<Guid, AutoResetEvent>();
        private readonly ConnectionPool pool = new ConnectionPool();
        /// <summary>
        /// One lock object per key, created on first use and kept for the manager's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> connectionLocks = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// IDs marked by CloseAndRemoveConnection and consumed by the Disconnected handler in
        /// GetConnection.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> closedConnections = new ConcurrentDictionary<Guid, bool>();

        public PersistentConnectionManager(IConnectionFactory connectionFacory, IProxySettingsProvider proxyProvider, IClientInfoProvider clientInfoProvider)
        {
            this.connectionFacory = connectionFacory;
            this.proxyProvider = proxyProvider;
            this.clientInfoProvider = clientInfoProvider;
        }

        public ISyncClient GetConnection(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds)
        {
            // The lock is held through all creation attempts, up to about 5 × (60 s wait + 1 s
            // pause) = 305 s, so other callers for this key wait that long; other keys are not
            // blocked.
            lock (connectionLocks.GetOrAdd(key, _ => new object()))
            {
            if (pool.ConnectionExists(key))
            {
                return pool.GetConnection(key);
            }
            else
            {
                if (IsConnectionCreationEnabled)
                {
                    ISyncClient combinedConnection = CreateConnectionWithRetries(connectionInfoProvider, MAX_RETRIES, pKeepAliveSeconds);

                    ConnectionHandler ch = null;
                    // Declared first so the lambda can remove itself, making it fire once per
                    // client.
                    ch = async (s) =>
                    {
                        s.Disconnected -= ch;
                        Disconnected?.Invoke(this, new DisconnectedEventArgs(key, s));
                        // A deliberately closed client ends here, after Disconnected was already
                        // forwarded.
                        if (closedConnections.TryRemove(s.ID, out _))
                        {
                            return;
                        }
                        // The raiser gets control back at the first five-minute delay inside
                        // ConnectionDisconnectedRetry.
                        await ConnectionDisconnectedRetry(s, connectionInfoProvider, key, pKeepAliveSeconds).ConfigureAwait(false);
                    };
                    combinedConnection.Disconnected += ch;

                    pool.SetConnection(key, combinedConnection);

                    // Status is checked again because the client may drop between creation and
                    // here.
                    if (combinedConnection.Status == ConnectionStatus.CONNECTED)
                    {
                        Conected?.Invoke(this, new ConnectedEventArgs(key, combinedConnection));
                    }
                    return combinedConnection;
                }
                else
                {
                    throw new ConnectionCreationDissabledException();
                }
            }
            }
        }

        public async Task<ISyncClient> GetConnectionAsync(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds)
        {
            return await Task.Run(() => GetConnection(connectionInfoProvider, key, pKeepAliveSeconds));
        }

        public bool CloseAndRemoveConnection(string key)
        {
            try
            {
                if (pool.ConnectionExists(key))
                {
                    // Removed from the pool and marked before Close, so the Disconnected handler
                    // does not start the retry loop.
                    var connection = pool.RemoveConnection(key);
                    if (connection != null)
                    {
                        closedConnections.TryAdd(connection.ID, true);
                    }
                    connection?.Close();
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Closing and removing a connection failed", ex);
                return false;
            }
        }

        public async Task<bool> CloseAndRemoveConnectionAsync(string key)
        {
            return await Task.Run(() => CloseAndRemoveConnection(key));
        }

        #region Connection Creation
        /// <summary>
        /// Each attempt uses a fresh client from the factory; a non-connected one is left behind
        /// and the next attempt follows after one second. With retries of zero or less it throws at
        /// once.
        /// </summary>
        private ISyncClient CreateConnectionWithRetries(IConnectionInfoProvider connectionInfoProvider, int retries, int pKeepAliveSeconds)
        {
            for (int i = 0; i < retries; i++)
            {
                ISyncClient connection = CreateConnection(connectionInfoProvider, pKeepAliveSeconds);

                if (connection.Status != ConnectionStatus.CONNECTED)
                {
                    Task.Delay(1000).Wait();
                    continue;
                }
                else
                {
                    return connection;
                }
            }

            throw new ConnectionCreationFailedException($"Connection could not be created after {retries} time(s)");
        }

        private ISyncClient CreateConnection(IConnectionInfoProvider connectionInfoProvider, int pKeepAliveSeconds)
        {
            ISyncClient connection = connectionFacory.GetNewConnection();
            // Handlers are attached before Connect, so an early event is not missed.
            connection.Connected += OnConnectionConnected;
            connection.Disconnected += OnConnectionDisconnected;

            ConnectionSettings connectionSettings = connectionInfoProvider.GetConnectionSettings();
            ClientInfo clientInfo = clientInfoProvider.GetClientInfoSettings();
            ProxySettings proxySettings = proxyProvider.GetProxySettings();
            var waitHandle = new AutoResetEvent(false);
            // A handle left under the same ID is replaced, so the new Connected event signals this
            // wait.
            if (!connectionSynchronization.TryAdd(connection.ID, waitHandle))
            {
                connectionSynchronization.AddOrUpdate(connection.ID, waitHandle, (k, v) => { return waitHandle; });
            }
            connection.Connect(connectionSettings.HostName, connectionSettings.Port, clientInfo, proxySettings, connectionSettings.Secure, pKeepAliveSeconds);
            // wait for connected event to be raised
            waitHandle.WaitOne(TimeSpan.FromSeconds(60));

            // The wait ends on the event or after 60 s, whichever comes first, and the caller
            // decides by Status. Once the handle is removed and disposed, a late Connected event
            // finds none and logs an error.
            var removeResult = connectionSynchronization.TryRemove(connection.ID, out _);
            waitHandle.Dispose();

            return connection;
        }

        private async Task ConnectionDisconnectedRetry(ISyncClient pConnection, IConnectionInfoProvider pConnectionInfoProvider, string pKey, int pKeepAliveSeconds)
        {
            // Tries repeatedly with no limit and no cancellation, waiting five minutes before each
            // try.
            log.Info("Connection for host " + pConnection.HostName + " disconnected. Retrying in 5 minutes...");

            bool reconnected = false;
            while (!reconnected)
            {
                await Task.Delay(TimeSpan.FromMinutes(5));
                try
                {
                    // Stops if the key was pooled again meanwhile, e.g. by another caller's
                    // GetConnection.
                    if (pool.ConnectionExists(pKey))
                    {
                        log.Info("Connection for " + pConnection.HostName + " already established, won't retry.");
                        break;
                    }

                    log.Info("Retrying setting up connection for host " + pConnection.HostName + "...");
                    // While creation is disabled this throws ConnectionCreationDissabledException,
                    // which is logged, and the loop tries again later.
                    ISyncClient newConnection = GetConnection(pConnectionInfoProvider, pKey, pKeepAliveSeconds);
                    reconnected = newConnection.Status == ConnectionStatus.CONNECTED;
                }
                catch (Exception e)
                {
                    log.Error("Retrying connection for host " + pConnection.HostName + " failed, will retry again in 5 minutes.", e);
                }
            }
        }

        #endregion Connection Creation

        #region CONNECTION
        /// <summary>
        /// Unsubscribes itself, so only the first Connected per client releases CreateConnection's
        /// wait.
        /// </summary>
        private void OnConnectionConnected(ISyncClient connection)
        {
            log.Info("SyncClient Connected event raised for host " + connection.HostName);
            connection.Connected -= OnConnectionConnected;
            if (connectionSynchronization.TryGetValue(connection.ID, out AutoResetEvent waitHandle))
            {
                waitHandle.Set();

            }
            else
            {
                log.Error($"Could not get the waithandle for connection ID = {connection}");
            }
        }
        private void OnConnectionDisconnected(ISyncClient connection)
        {
            log.Info("SyncClient Disconnected event raised for host " + connection.HostName);
            connection.Disconnected -= OnConnectionDisconnected;
            connection.Connected -= OnConnectionConnected;

            // A drop during Connect releases the wait early, so CreateConnection returns a
            // non-connected client without waiting out the 60 s.
            if (connectionSynchronization.TryGetValue(connection.ID, out AutoResetEvent waitHandle))
            {
                waitHandle.Set();
            }
            // Removed by ID, so if the key already maps to a newer client with another ID, that
            // client stays pooled.
            if (pool.ConnectionExistsByID(connection.ID))
            {
                pool.RemoveConnectionByID(connection.ID);
            }
        }

        /// <summary>
        /// Affects only new creation; pooled clients are still returned and running retry loops
        /// keep trying.
        /// </summary>
        public void EnableConnectionCreation(bool enable)
        {
            IsConnectionCreationEnabled = enable;
        }
        #endregion CONNECTION

    }
}
