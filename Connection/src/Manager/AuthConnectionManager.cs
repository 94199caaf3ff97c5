/*
 * Hands out authenticated connections by key, layered over IPersistentConnectionManager, which
 * creates and reconnects the clients. GetConnection returns a pooled client, or gets one from the
 * persistent manager and authenticates it through IAuthorizer. On success it stores the client in
 * its own pool and the providers in providerDict under the same key. When the persistent manager
 * reports a new connection for a key this manager still holds, it re-authenticates that client
 * with the stored providers and replaces the pooled one. Disconnected events from the persistent
 * manager are passed on unchanged.
 */
using Connection.Auth;
using Connection.Collection;
using Connection.Events;
using Logging;
using Messaging.Client;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Connection.Manager
{
    internal class AuthConnectionManager : IAuthConnectionManager
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(AuthConnectionManager));
        private bool disposed = false;

        /// <summary>
        /// Separate from the persistent manager's pool: it holds a key only after authentication
        /// succeeded.
        /// </summary>
        private readonly ConnectionPool pool = new ConnectionPool();
        private readonly IAuthorizer authorizer;
        private readonly IPersistentConnectionManager persistantConnectionManager;
        /// <summary>
        /// Providers kept per key, so a reconnect can be authenticated again without the caller.
        /// </summary>
        private readonly ConcurrentDictionary<string, AuthConnectionProviders> providerDict = new ConcurrentDictionary<string, AuthConnectionProviders>();

        /// <summary>
        /// Mirrors the value last passed to EnableConnectionCreation; the persistent manager is
        /// what enforces it.
        /// </summary>
        public bool IsConnectionCreationEnabled { get; private set; } = true;
        public event EventHandler<ConnectedEventArgs> Conected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<AuthenticationEventArgs> Authenticated;

        public AuthConnectionManager(IAuthorizer authorizer, IPersistentConnectionManager persistantConnectionManager) 
        {
            this.authorizer = authorizer;

            this.persistantConnectionManager = persistantConnectionManager;
            // Its Conected event drives re-authentication after a reconnect; Disconnected is only
            // forwarded.
            this.persistantConnectionManager.Conected += OnPersistantConnectionManager_Conected;
            this.persistantConnectionManager.Disconnected += OnPersistantConnectionManager_Disconnected;
        }

        #region CONNECTING

        private void OnPersistantConnectionManager_Conected(object sender, ConnectedEventArgs e)
        {
            // The persistent manager also raises Conected while a first GetConnection is still
            // creating the client. The key is not yet in this pool then, so that call is skipped
            // and authentication happens in CreateNewAuthenticatedConenction.
            if (pool.ConnectionExists(e.Key) && providerDict.TryGetValue(e.Key, out AuthConnectionProviders providers))
            {
                try
                {
                    AuthorizeConnection(providers, e.Key, e.Connection);
                }
                catch (ConnectionDisconnectedException exc)
                {
                    log.Info("Connection disconnected while authenticating", exc);
                }
                catch (ConnectionAuthenticationException exc)
                {
                    log.Info("Authentication failed after reconnect", exc);
                    // Removes the key only from this pool; the next GetConnection for it goes
                    // through creation again, which gets the persistent manager's pooled client
                    // and authenticates afresh.
                    pool.RemoveConnection(e.Key);
                }
            }
        }

        private void OnPersistantConnectionManager_Disconnected(object sender, DisconnectedEventArgs e)
        {
            Disconnected?.Invoke(this, e);
        }

        public ISyncClient GetConnection(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // Both providers are checked even when a pooled connection exists.
            if (providers.AuthInfoProvider == null) throw new ConnectionMissingProviderException("IAuthProvider is null: supply valid provider in function");
            if (providers.ConnectionInfoProvider == null) throw new ConnectionMissingProviderException("ConnectionInfoProvider is null: supply valid provider in function");

            if (pool.ConnectionExists(key)) // just check for connection existence, since adding and successfull authentication via this manager is a requirement
            {
                return pool.GetConnection(key);
            }

            return CreateNewAuthenticatedConenction(providers, key, pKeepAliveSeconds);
        }

        public async Task<ISyncClient> GetConnectionAsync(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // Runs the blocking GetConnection on a thread-pool thread.
            return await Task.Run(() => GetConnection(providers, key, pKeepAliveSeconds));
        }

        private ISyncClient CreateNewAuthenticatedConenction(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // Can throw ConnectionCreationDissabledException or ConnectionCreationFailedException,
            // which reach the caller unchanged.
            ISyncClient connection = persistantConnectionManager.GetConnection(providers.ConnectionInfoProvider, key, pKeepAliveSeconds);

            try
            {
                return AuthorizeConnection(providers, key, connection);
            }
            catch (ConnectionDisconnectedException exc)
            {
                log.Info("Connection disconnected while authenticating", exc);
                throw;
            }
        }

        private ISyncClient AuthorizeConnection(AuthConnectionProviders providers, string key, ISyncClient connection)
        {
            // On failure nothing is pooled here, though the persistent manager keeps its
            // connection under the key.
            if (authorizer.Authenticate(providers.AuthInfoProvider, connection, out var successfullAuths, out var failedAuths))
            {
                // Detaching first keeps a client that is authorized again from holding the same
                // handlers twice.
                connection.Connected -= OnConnectioConnected;
                connection.Disconnected -= OnConnectionDisconnected;

                // Order seen by subscribers: Authenticated per account, then the pool and provider
                // update, then Conected.
                SendAuthEventsForeachInAuthInfoList(key, connection, successfullAuths);

                connection.Connected += OnConnectioConnected;
                connection.Disconnected += OnConnectionDisconnected;

                pool.SetConnection(key, connection);

                // The latest providers replace any stored for the key.
                providerDict.AddOrUpdate(key, providers, (k, oldValue) => { return providers; });

                Conected?.Invoke(this, new ConnectedEventArgs(key, connection));
                return connection;
            }
            else
            {
                // Also thrown when the provider returned no accounts at all.
                throw new ConnectionAuthenticationException("Auth info faild no valid auth info was provided");
            }
        }

        private void SendAuthEventsForeachInAuthInfoList(string key, ISyncClient connection, System.Collections.Generic.List<AuthInfo> successfullAuths) // no need to check for enabling/disabling of authentication, since the initial Auth already caused this
        {
            for (int i = 0; i < successfullAuths.Count; i++)
            {
                Authenticated?.Invoke(this, new AuthenticationEventArgs(key, successfullAuths[i], connection));
            }
        }
        #endregion CONNECTING

        #region DISCONNECTING
        /// <summary>
        /// Absent keys count as success without asking the persistent manager. Providers are
        /// dropped only when the persistent close reports true, and any exception yields false.
        /// </summary>
        public bool CloseAndRemoveConnection(string key)
        {
            try
            {
                if (pool.ConnectionExists(key))
                {
                    pool.RemoveConnection(key);

                    if (persistantConnectionManager.CloseAndRemoveConnection(key))
                    {
                        providerDict.TryRemove(key, out var provider);
                    }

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

        /// <summary>
        /// Forgets the key and its providers here but leaves the persistent connection open; it is
        /// not on IAuthConnectionManager, so only code holding the class can call it.
        /// </summary>
        public bool RemoveAuthConnectionFromPool(string key)
        {
            try
            {
                if (pool.ConnectionExists(key))
                {
                    pool.RemoveConnection(key);

                    providerDict.TryRemove(key, out var provider);

                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Removing auth connection failed", ex);
                return false;
            }
        }
        #endregion DISCONNECTING

        #region CONNECTION
        /// <summary>
        /// Pooled connections are still returned while disabled; only new ones are refused, by the
        /// persistent manager.
        /// </summary>
        public void EnableConnectionCreation(bool enable)
        {
            persistantConnectionManager.EnableConnectionCreation(enable);
            IsConnectionCreationEnabled = enable;
        }

        /// <summary>
        /// Does nothing; it is attached and detached alongside OnConnectionDisconnected.
        /// </summary>
        private void OnConnectioConnected(ISyncClient connection)
        {
        }
        /// <summary>
        /// Detaches both handlers once the client drops; they are attached again only on the next
        /// successful authorization of that client.
        /// </summary>
        private void OnConnectionDisconnected(ISyncClient connection)
        {
            connection.Connected -= OnConnectioConnected;
            connection.Disconnected -= OnConnectionDisconnected;
        }
        #endregion CONNECTION
    }
}
