namespace Connection.Workspace.Manager
{
    using AuthenticatedConnection;
    using AuthenticatedConnection.Collection;
    using AuthenticatedConnection.Events;
    using AuthenticatedConnection.Manager;
    using AuthenticatedConnection.Providers;
    using Messaging.Client;
    using Connection.Workspace.Subscribe;
    using Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Zarządca połączeń przestrzeni roboczej .
    /// </summary>
    public class WorkspaceConnectionManager : IWorkspaceConnectionManager
    {
        /// <summary>
        /// The authentication connection manager
        /// </summary>
        private readonly IAuthConnectionManager authConnectionManager;

        /// <summary>
        /// A single subscriber instance is shared by every workspace; Subscribe, Unsubscribe and
        /// Resubscribe overwrite its WorkspaceName before each call, so concurrent calls for
        /// different workspaces can see each other's values.
        /// </summary>
        private readonly IWorkspaceSubscriber subscriber;

        /// <summary>
        /// Serialises access to the shared subscriber state.
        /// </summary>
        private readonly object subscriberLock = new object();

        /// <summary>
        /// The pool
        /// </summary>
        private readonly ConnectionPool pool = new ConnectionPool();

        /// <summary>
        /// The log
        /// </summary>
        private readonly ILog log = LogManager.GetClassLogger(typeof(WorkspaceConnectionManager));

        /// <summary>
        /// Maps workspace name to the hostname it was created with; the Authenticated handler
        /// compares this value against the event key to decide which broken pool entries to
        /// replace.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> keyDict = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Conected
        /// </summary>
        public event EventHandler<ConnectedEventArgs> Conected;

        /// <summary>
        /// Rozłączony zdarzenie
        /// </summary>
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Status
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Inicjalizuje nową instancję <see cref="WorkspaceConnectionManager" /> klasa
        /// </summary>
        /// <param name="authConnectionManager">The authentication connection manager.</param>
        public WorkspaceConnectionManager(IAuthConnectionManager authConnectionManager, IWorkspaceSubscriber subscriber)
        {
            // No null checks: a null manager fails on the subscriptions below with a
            // NullReferenceException.
            this.authConnectionManager = authConnectionManager;
            this.subscriber = subscriber;

            // These subscriptions are never removed in the shown code, so the auth manager keeps
            // this instance alive for as long as it lives.
            this.authConnectionManager.Authenticated += this.OnAuthConnectionManager_Authenticated;
            this.authConnectionManager.Conected += this.OnAuthConnectionManager_Conected;
            this.authConnectionManager.Disconnected += this.OnAuthConnectionManager_Disconnected;
        }

        /// <summary>
        /// Relays the auth manager's connect event with this manager as sender and the same event
        /// args.
        /// </summary>
        private void OnAuthConnectionManager_Conected(object sender, ConnectedEventArgs e)
        {
            this.Conected?.Invoke(this, e);
        }

        /// <summary>
        /// Relays the auth manager's disconnect event with this manager as sender and the same
        /// event args.
        /// </summary>
        private void OnAuthConnectionManager_Disconnected(object sender, DisconnectedEventArgs e)
        {
            this.Disconnected?.Invoke(this, e);
        }

        /// <summary>
        /// Replaces only pool entries whose connection is Broken and whose stored hostname equals
        /// e.Key; healthy entries and entries for other hosts are left untouched.
        /// </summary>
        private void OnAuthConnectionManager_Authenticated(object sender, AuthenticationEventArgs e)
        {
            foreach (var key in this.pool.GetKeys())
            {
                try
                {
                    // Checking ConnectionExists first guards against a key removed by another
                    // thread between GetKeys and GetConnection.
                    if (this.pool.ConnectionExists(key) == true && this.pool.GetConnection(key).Status == ConnectionStatus.Broken
                        && this.keyDict.TryGetValue(key, out var connKey) == true && e.Key == connKey)
                    {
                        // Remove runs before Set so the workspace key points at the freshly
                        // authenticated connection rather than the broken one.
                        this.pool.RemoveConnection(key);
                        this.pool.SetConnection(key, e.Connection);

                        e.Connection.Connected -= this.OnConnectioConnected;
                        e.Connection.Disconnected -= this.OnConnectionDisconnected;
                        e.Connection.Connected += this.OnConnectioConnected;
                        e.Connection.Disconnected += this.OnConnectionDisconnected;
                        this.Resubscribe(key, e.Connection);
                    }
                }
                catch (Exception)
                {
                    // Rethrowing stops the loop, so remaining workspaces are not swapped after the
                    // first failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// Otwiera połączenie
        /// </summary>
        /// <param name="providers">The providers.</param>
        /// <param name="hostname">The hostname.</param>
        /// <param name="pKeepAliveSeconds">The p keep alive seconds.</param>
        public void OpenConnection(AuthConnectionProviders providers, string hostname, int pKeepAliveSeconds)
        {
            // Copies only the two provider fields into a new instance before handing it to the
            // auth manager.
            AuthConnectionProviders proivders = new AuthConnectionProviders
            {
                AuthInfoProvider = providers.AuthInfoProvider,
                ConnectionInfoProvider = providers.ConnectionInfoProvider
            };

            // The returned connection is discarded; nothing is pooled or subscribed here.
            this.authConnectionManager.GetConnection(proivders, hostname, pKeepAliveSeconds);
        }

        /// <summary>
        /// Tworzy połączenie do podanej przestrzeni roboczej
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <param name="pSubscribePaths">The p subscribe paths.</param>
        /// <param name="hostname">The hostname.</param>
        /// <param name="providers">The providers.</param>
        /// <param name="pKeepAliveSeconds">The p keep alive seconds.</param>
        public void CreateConnectionForWorkspace(string workspaceName, List<string> pSubscribePaths, string hostname, WorkspaceConnectionProviders providers, int pKeepAliveSeconds)
        {
            // An existing entry makes this a no-op: paths, hostname and providers of the second
            // call are ignored, and paths are not re-subscribed.
            if (this.pool.ConnectionExists(workspaceName) == true)
            {
                var connection = this.pool.GetConnection(workspaceName);
                return;
            }
            else
            {
                AuthConnectionProviders proivders = new AuthConnectionProviders
                {
                    AuthInfoProvider = providers.AuthInfoProvider,
                    ConnectionInfoProvider = providers.ConnectionInfoProvider
                };

                // Detaching before attaching keeps exactly one handler per event even when the
                // auth manager hands back a connection already used by another workspace.
                var connection = this.authConnectionManager.GetConnection(proivders, hostname, pKeepAliveSeconds);

                //if every thing is fine, create connection and subscribe to all paths given
                connection.Connected -= this.OnConnectioConnected;
                connection.Disconnected -= this.OnConnectionDisconnected;

                // A connection that is not Connected is neither subscribed nor pooled and no error
                // is raised, so callers must check ConnectionExistsForWorkspace afterwards.
                if (connection.Status == ConnectionStatus.Connected)
                {
                    connection.Connected += this.OnConnectioConnected;
                    connection.Disconnected += this.OnConnectionDisconnected;

                    // Subscribing happens before the pool entry is set, so if Subscribe throws the
                    // workspace is not recorded.
                    this.Subscribe(workspaceName, pSubscribePaths, connection);
                    this.pool.SetConnection(workspaceName, connection);

                    // Stores the hostname for this workspace; a repeat with the same name
                    // overwrites the old value.
                    this.keyDict.AddOrUpdate(workspaceName, hostname, (k, oldValue) =>
                                        {
                                            return hostname;
                                        });
                }
            }
        }

        /// <summary>
        /// Runs the synchronous create on a thread-pool thread; exceptions surface when the task is
        /// awaited.
        /// </summary>
        public async Task CreateConnectionForWorkspaceAsync(string workspaceName, List<string> pSubscribePaths, string hostname, WorkspaceConnectionProviders providers, int pKeepAliveSeconds)
        {
            await Task.Run(() =>
            {
                this.CreateConnectionForWorkspace(workspaceName, pSubscribePaths, hostname, providers, pKeepAliveSeconds);
            });
        }

        /// <summary>
        /// Pobiera istniejące połączenia z Przestrzenią Roboczą
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <returns>Current connection to the workspace</returns>
        /// <exception cref="ConnectionNotFoundProviderException">The connection for the workspace does not exist</exception>
        public ISyncClient GetExistingConnectionForWorkspace(string workspaceName)
        {
            // Exists and Get are two separate pool calls, so a concurrent remove between them is
            // possible.
            if (this.pool.ConnectionExists(workspaceName))
            {
                return this.pool.GetConnection(workspaceName);
            }
            else
            {
                // Callers that cannot tolerate an exception should test with
                // ConnectionExistsForWorkspace first.
                throw new ConnectionNotFoundProviderException($"Connection for workspace {workspaceName} does not exist");
            }
        }

        /// <summary>
        /// Sprawdza czy połączeni zostało już nawiązane
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <returns>
        ///   <c>true</c> if [is connected to workspace] [the specified workspace name]; otherwise, <c>false</c>.
        /// </returns>
        public bool ConnectionExistsForWorkspace(string workspaceName)
        {
            return this.pool.ConnectionExists(workspaceName);
        }

        /// <summary>
        /// Usuwa połączenia dla przestrzeni roboczej
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <returns>Always <c>true</c></returns>
        public bool RemoveConnectionForWorkspace(string workspaceName)
        {
            //if pool contains connection, remove it
            if (this.pool.ConnectionExists(workspaceName) == true)
            {
                // Removes the workspace entry and its hostname mapping together so the
                // Authenticated handler no longer matches it.
                var connection = this.pool.RemoveConnection(workspaceName);
                this.keyDict.TryRemove(workspaceName, out var connKey);

                // Several workspaces may share one connection; it is closed at the auth manager
                // only once no pool entry still holds the same ID.
                if (this.pool.ConnectionExistsByID(connection.ID) == false)
                {
                    this.authConnectionManager.CloseAndRemoveConnection(connection.HostName);
                }
            }

            // Returns true even when no connection existed for the name.
            return true;
        }

        /// <summary>
        /// Runs the synchronous remove on a thread-pool thread.
        /// </summary>
        public async Task<bool> RemoveConnectionForWorkspaceAsync(string workspaceName)
        {
            return await Task.Run(() =>
            {
                return this.RemoveConnectionForWorkspace(workspaceName);
            });
        }

        /// <summary>
        /// Subscribes the specified workspace name.
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <param name="pSubscribePaths">The p subscribe paths.</param>
        /// <param name="connection">The connection.</param>
        private void Subscribe(string workspaceName, List<string> pSubscribePaths, ISyncClient connection)
        {
            // Sets shared subscriber state before the call; the subscriber reads WorkspaceName and
            // Paths during Subscribe.
            lock (this.subscriberLock)
            {
                this.subscriber.WorkspaceName = workspaceName;
                this.subscriber.Paths = pSubscribePaths;

                this.subscriber.Subscribe(connection);
            }
        }

        /// <summary>
        /// Die Methode bearbeitet die Unsubscription auf Workspace ebene
        /// </summary>
        /// <param name="workspaceName">Workspace Name</param>
        /// <param name="connection">Aktuell verwendete Verbindung</param>
        private void Unsubscribe(string workspaceName, ISyncClient connection)
        {
            // Only the name is updated; Paths keeps whatever the last Subscribe set.
            lock (this.subscriberLock)
            {
                this.subscriber.WorkspaceName = workspaceName;

                this.subscriber.Unsubscribe(connection);
            }
        }

        /// <summary>
        /// Resubscribe wird gemacht falls Connection zusammenbricht
        /// </summary>
        /// <param name="workspaceName">Workspace Name</param>
        /// <param name="connection">Relevante connection</param>
        private void Resubscribe(string workspaceName, ISyncClient connection)
        {
            // Only the name is updated; Paths keeps whatever the last Subscribe set.
            lock (this.subscriberLock)
            {
                this.subscriber.WorkspaceName = workspaceName;

                this.subscriber.Resubscribe(connection);
            }
        }

        /// <summary>
        /// Bei Connection ereignis, bearbeitet den Handler
        /// </summary>
        /// <param name="s">Sender</param>
        /// <param name="e">Info über Status auftretung in der Connection</param>
        private void OnConnectionAuthenticated(object s, AuthenticationEventArgs e)
        {
            // Logs and does nothing when the event carries no connection.
            if (e.Connection == null)
            {
                this.log.Error("Could not update all worskpace subscriptions for connection is null");
            }
            else
            {
                foreach (var key in this.pool.GetKeys())
                {
                    var poolConnection = this.pool.GetConnection(key);

                    if (poolConnection == null)
                    {
                        this.log.Debug($"Try to update the connection for {key} but pool connection is null");
                        // Returns at the first missing pool entry, so later workspaces are not
                        // resubscribed.
                        return;
                    }

                    // Matches by connection ID, so every workspace sharing the authenticated
                    // connection is resubscribed.
                    if (e.Connection.ID == poolConnection.ID)
                    {
                        // updated connectionid received, resubscribe
                        this.Resubscribe(key, e.Connection);
                    }
                }
            }
        }

        /// <summary>
        /// Bearbeitet Connection, falls Connection wieder zurück verbunden wird
        /// </summary>
        private void OnConnectioConnected(ISyncClient connection)
        {
        }

        /// <summary>
        /// Bearbeitet Connection, falls Connection unterbrochen wird
        /// </summary>
        private void OnConnectionDisconnected(ISyncClient connection)
        {
            // A null connection is logged and the handler exits before the unhook below, which
            // would otherwise throw.
            if (connection == null)
            {
                this.log.Error("Could not update all worskpace subscriptions for connection is null");
                return;
            }
            else
            {
                foreach (var key in this.pool.GetKeys())
                {
                    var poolConnection = this.pool.GetConnection(key);

                    if (poolConnection == null)
                    {
                        this.log.Debug($"Try to update the connection for {key} but pool connection is null");
                        // Stops at the first missing pool entry; later workspaces sharing the
                        // connection are not unsubscribed.
                        break;
                    }

                    // Every workspace whose pool entry has the dropped connection's ID is
                    // unsubscribed, not just one.
                    if (connection.ID == poolConnection.ID)
                    {
                        this.Unsubscribe(key, connection);
                    }
                }
            }

            // break the connection between event Connecion Connect and Call client handler
            connection.Connected -= this.OnConnectioConnected;
            // Unhooking on drop means a later reconnect of the same object raises nothing here
            // until CreateConnectionForWorkspace attaches the handlers again.
            connection.Disconnected -= this.OnConnectionDisconnected;
        }
    }

    /// <summary>
    /// The workspace connection providers.
    /// </summary>
    public struct WorkspaceConnectionProviders
    {
        /// <summary>
        /// Authentisierungsdatenprovider
        /// </summary>
        public IAuthInfoProvider AuthInfoProvider;

        /// <summary>
        /// Connectiondatenprovider
        /// </summary>
        public IConnectionInfoProvider ConnectionInfoProvider;
    }
}
