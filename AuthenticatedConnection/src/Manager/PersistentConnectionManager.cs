/*
 * Creates, pools and keeps alive unauthenticated ISyncClient connections, one per string key.
 * GetConnection serializes callers per key and returns a pooled connection when one exists.
 * Otherwise it builds one through CreateConnectionWithRetries and CreateConnection, which block on
 * a per-connection wait handle until the client raises Connected or Disconnected or 60 seconds
 * pass. A Disconnected handler attached after creation raises this manager's Disconnected event.
 * Unless CloseAndRemoveConnection marked the connection as closed, that handler also starts
 * ConnectionDisconnectedRetry, which calls GetConnection again until a connected client is pooled.
 * The pool, per-key locks, wait handles and closed marks are the state these methods share.
 */
using AuthenticatedConnection.Collection;
using AuthenticatedConnection.Data;
using AuthenticatedConnection.Events;
using AuthenticatedConnection.Factory;
using AuthenticatedConnection.Providers;
using Connection;
using Connection.Client;
using Connection.Proxy;
using Logging;
using Messaging.Client;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Unity.Extension;
using Unity;
using System.Runtime.CompilerServices;
using Messaging.Request;
using System.Diagnostics;
using Messaging;

namespace AuthenticatedConnection.Manager
{
    /// <summary>
    /// Registers PersistentConnectionManager for IPersistentConnectionManager with Unity's default
    /// transient lifetime, so each resolve builds a separate manager with its own pool and locks.
    /// </summary>
    public class ExternalPersistentConnectionManager : UnityContainerExtension
    {
        protected override void Initialize()
        {
            this.Container.RegisterType<IPersistentConnectionManager, PersistentConnectionManager>();
        }
    }

    class PersistentConnectionManager : IPersistentConnectionManager
    {
        public event EventHandler<ConnectedEventArgs> Conected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public bool IsConnectionCreationEnabled { get; private set; } = true;
        public IConnectionFactory connectionFacory { get; private set; }
        public IProxySettingsProvider proxyProvider { get; private set; }
        public IClientInfoProvider clientInfoProvider { get; private set; }
        /// <summary>
        /// One wait handle per connection ID while CreateConnection waits; the Connected and
        /// Disconnected handlers set it to end the wait early.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, System.Threading.AutoResetEvent> connectionSynchronization = new ConcurrentDictionary<Guid, System.Threading.AutoResetEvent>();

        private readonly ConnectionPool pool = new ConnectionPool();

        /// <summary>
        /// One lock object per key, created on first use and never removed, so GetConnection calls
        /// for the same key run one at a time while different keys proceed in parallel.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> connectionLocks = new ConcurrentDictionary<string, object>();

        private readonly ConcurrentDictionary<Guid, bool> closedConnections = new ConcurrentDictionary<Guid, bool>();

        /// <summary>
        /// Connect attempts per GetConnection; with up to a 60 second wait and a 1 second pause
        /// each, a call can block for about 305 seconds before giving up.
        /// </summary>
        private static readonly int MAX_RETRIES = 5;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(PersistentConnectionManager));

        public PersistentConnectionManager(IConnectionFactory connectionFacory, IProxySettingsProvider proxyProvider, IClientInfoProvider clientInfoProvider)
        {
            this.connectionFacory = connectionFacory;
            this.proxyProvider = proxyProvider;
            this.clientInfoProvider = clientInfoProvider;
        }

        #region Connection Getters
        public ISyncClient GetConnection(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds)
        {
            lock (this.connectionLocks.GetOrAdd(key, _ => new object()))
            {
            // Check if key excists in pool
            if (pool.ConnectionExists(key))
            {
                // Returned without a status check; dropped connections leave the pool through
                // OnConnectionDisconnected instead.
                return pool.GetConnection(key);
            }

            // Checked only when a new connection is needed, so disabling creation still lets
            // callers get pooled connections.
            if (!this.IsConnectionCreationEnabled)
            {
                throw new ConnectionCreationDissabledException();
            }

            // Create connection with conencton info
            // ConnectionInfoProvider exists
            ISyncClient connection = this.CreateConnectionWithRetries(connectionInfoProvider, MAX_RETRIES, pKeepAliveSeconds);
            

            // Attached once per created connection and not detached here, so it also fires when
            // the connection is closed on purpose; the closedConnections check below tells the two
            // cases apart.
            connection.Disconnected += async (s) =>
            {
                // Persistent connection manager must have mechanism to clean up disconnected connection before a reconnect is attempted
                connection.Disconnected -= this.OnConnectionDisconnected;

                this.Disconnected?.Invoke(this, new DisconnectedEventArgs(key, s));
                if (this.closedConnections.TryRemove(connection.ID, out _))
                {
                    return;
                }
                // wait and attempt to reconnect
                await Task.Delay(5000);
                // The first reconnect attempt comes 5 seconds after the drop;
                // ConnectionDisconnectedRetry then pauses 5 minutes between attempts.
                await this.ConnectionDisconnectedRetry(s, connectionInfoProvider, key, pKeepAliveSeconds).ConfigureAwait(false);
            };

            // Add to pool
            pool.SetConnection(key, connection);

            // If connection is conencted send that event
            if (connection.Status == ConnectionStatus.Connected)
            {
                // Status is read again, and the event is raised while the per-key lock is still
                // held, so subscribers such as AuthConnectionManager's reauthentication finish
                // before another caller for this key gets in.
                this.Conected?.Invoke(this, new ConnectedEventArgs(key, connection));
            }
                

            // Return the new connection
            return connection;
            }
        }

        public async Task<ISyncClient> GetConnectionAsync(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds)
        {
            return await Task.Run(()=>
            {
                return GetConnection(connectionInfoProvider, key, pKeepAliveSeconds);
            });
        }
        #endregion


        /// <summary>
        /// Removes a connection based on the key provided. This method is time consuming due to waiting for connection close events. If time consuming operation is
        /// not an option you could use the RemoveConnectionFromPool(string key) and dispose client in your own thread.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if successful, false if error occured during close or conection does not exist</returns>
        public bool CloseAndRemoveConnection(string key)
        {
            // Returns true also when the key has no connection; returns false only when removal or
            // Close throws, which is logged at debug level.
            try
            {
                if (pool.ConnectionExists(key))
                {
                    // Removed from the pool and marked before Close, so the Disconnected handler
                    // does not start the retry loop.
                    var connection = pool.RemoveConnection(key);
                    if (connection != null)
                    {
                        this.closedConnections.TryAdd(connection.ID, true);
                    }
                    connection?.Close();
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Closing and removing a connection failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes a connection based on the key provided. This method is time consuming due to waiting for connection close events. If time consuming operation is
        /// not an option you could use the RemoveConnectionFromPool(string key) and dispose client in your own thread.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if successful, false if error occured during close or conection does not exist</returns>
        public async Task<bool> CloseAndRemoveConnectionAsync(string key)
        {
            return await Task.Run(() =>
            {
                return CloseAndRemoveConnection(key);
            });
        }

       
        /// <summary>
        /// Each attempt builds a new client; a client that is not Connected when CreateConnection
        /// returns is dropped, and the method sleeps one second synchronously before the next
        /// attempt.
        /// </summary>
        private ISyncClient CreateConnectionWithRetries(IConnectionInfoProvider connectionInfoProvider, int retries, int pKeepAliveSeconds)
        {
            for (int i = 0; i < retries; i++)
            {
                var client = this.CreateConnection(connectionInfoProvider, pKeepAliveSeconds);
                if (client.Status != ConnectionStatus.Connected)
                {
                    Task.Delay(1000).Wait();
                }
                else
                {
                    return client;
                }
            }
            throw new ConnectionCreationFailedException($"Connection could not be created after {retries} time(s)");
        }

        /// <summary>
        /// Returns the client in whatever state it is in once Connected, Disconnected or the 60
        /// second timeout ends the wait; the caller decides by Status.
        /// </summary>
        private ISyncClient CreateConnection(IConnectionInfoProvider connectionInfoProvider, int pKeepAliveSeconds)
        {
            // No connection for hostname exists, create it
            ISyncClient connection = this.connectionFacory.GetNewConnection();
            connection.Connected += this.OnConnectionConnected;
            connection.Disconnected += this.OnConnectionDisconnected;

            var ci = connectionInfoProvider.GetConnectionSettings();
            var cli = this.clientInfoProvider.GetClientInfoSettings();
            ProxySettings proxySettings = this.proxyProvider.GetProxySettings();

            var waitHandle = new System.Threading.AutoResetEvent(false);
            // If the ID already has a handle, it is replaced so that the handlers signal this
            // call's wait.
            if (!this.connectionSynchronization.TryAdd(connection.ID, waitHandle))
            {
                this.connectionSynchronization.AddOrUpdate(connection.ID, waitHandle, (Guid k, System.Threading.AutoResetEvent v) =>
                {
                    return waitHandle;
                });
            }

            // Starts with an empty AuthTokens list; accounts are authenticated later over the open
            // connection by AuthConnectionManager.
            connection.Connect(new ConnectionInfo()
            {
                Hostname = ci.HostName,
                Port = ci.Port,
                KeepAliveSeconds = pKeepAliveSeconds,
                AuthTokens = new System.Collections.Generic.List<string>(),
                ClientVersion = cli.ClientVersion,
                LocationId = cli.LocationId,
                LocationName = cli.LocationName,
                ProxySettings = proxySettings
            });

            // Wait for the connection estab
            waitHandle.WaitOne(TimeSpan.FromSeconds(60));
            // Removed before Dispose, so events arriving after the wait find no entry and only log
            // instead of signalling a disposed handle.
            connectionSynchronization.TryRemove(connection.ID, out _);
            waitHandle.Dispose();

            return connection;
        }

        /// <summary>
        /// Keeps calling GetConnection for the key until a Connected client results or another
        /// caller has already pooled one; exceptions such as ConnectionCreationDissabledException
        /// or ConnectionCreationFailedException are logged and retried.
        /// </summary>
        private async Task ConnectionDisconnectedRetry(ISyncClient pConnection, IConnectionInfoProvider pConnectionInfoProvider, string pKey, int pKeepAliveSeconds)
        {
            log.Info("Connection for host " + pConnection.HostName + " disconnected. Retrying...");
            bool reconnected = false;
            while (!reconnected)
			{
                try
				{
                    // If someone was able to set up a connection meanwhile --> stop retrying
                    if (pool.ConnectionExists(pKey))
					{
                        log.Info("Connection for " + pConnection.HostName + " already established, won't retry.");
                        break;
					}
                    log.Info("Retrying setting up connection for host " + pConnection.HostName + "...");
                    // Goes through the per-key lock like any other caller, and a newly created
                    // connection gets its own Disconnected handler, so later drops restart this
                    // cycle.
                    var newConnection = this.GetConnection(pConnectionInfoProvider, pKey, pKeepAliveSeconds);

                    reconnected = newConnection.Status == Connection.ConnectionStatus.Connected;
                }
                catch (Exception exc)
				{
                    log.Error("Retrying connection for host " + pConnection.HostName + " failed, will retry again in 5 minutes.", exc);
				}
                // Reached after every pass that does not break, the reconnecting one included, so
                // the task ends five minutes after a successful reconnect.
                await Task.Delay(5 * 60 * 1000);
            }
        }

        /// <summary>
        /// Fires at most once per subscription because it removes itself; its job is to release the
        /// wait in CreateConnection.
        /// </summary>
        private void OnConnectionConnected(ISyncClient connection)
        {
            log.Info("SyncClient Connected event raised for host " + connection.HostName);

            connection.Connected -= this.OnConnectionConnected;
            System.Threading.AutoResetEvent waitHandle;
            if (this.connectionSynchronization.TryGetValue(connection.ID, out waitHandle))
            {
                waitHandle.Set();
                return;
            }

            // Reached when the client connects after CreateConnection has already stopped waiting
            // and removed the handle.
            log.Error($"Could not get the waithandle for connection ID = {connection}");
        }

        /// <summary>
        /// Removes both handlers and releases any pending wait, so a connect that ends in
        /// disconnection does not hold CreateConnection for the full 60 seconds.
        /// </summary>
        private void OnConnectionDisconnected(ISyncClient connection)
        {
            log.Info("SyncClient Disconnected event raised for host " + connection.HostName);

            connection.Disconnected -= this.OnConnectionDisconnected;
            connection.Connected -= this.OnConnectionConnected;

            System.Threading.AutoResetEvent waitHandle;
            if (this.connectionSynchronization.TryGetValue(connection.ID, out waitHandle))
            {
                waitHandle.Set();
            }

            // Removed by ID rather than key, so a newer connection already pooled under the same
            // key is left alone.
            if (pool.ConnectionExistsByID(connection.ID))
            {
                pool.RemoveConnectionByID(connection.ID);
            }
        }

        /// <summary>
        /// Affects only new connections: pooled ones are still returned, and reconnect attempts
        /// keep failing and retrying every 5 minutes until creation is enabled again.
        /// </summary>
        public void EnableConnectionCreation(bool enable)
        {
            this.IsConnectionCreationEnabled = enable;
        }
    }
}
