using AuthenticatedConnection.Auth;
using AuthenticatedConnection.Collection;
using AuthenticatedConnection.Events;
using AuthenticatedConnection.Providers;
using AuthenticatedConnection.Subscribe;
using Connection;
using Connection.Client;
using Logging;
using Messaging.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Unity.Extension;

namespace AuthenticatedConnection.Manager
{
    /// <summary>
    /// Adds account authentication on top of the persistent manager. It keeps its own pool of
    /// authenticated connections and the providers per key, so it can log on again after a
    /// reconnect.
    /// </summary>
    class AuthConnectionManager : IAuthConnectionManager
    {
        public event EventHandler<AuthenticationEventArgs> Authenticated;
        public event EventHandler<ConnectedEventArgs> Conected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public bool IsConnectionCreationEnabled { get; private set; } = true;

        private readonly ConnectionPool pool = new ConnectionPool();
        private readonly ConcurrentDictionary<string, AuthConnectionProviders> providerDict = new ConcurrentDictionary<string, AuthConnectionProviders>();

        private readonly IAuthorizer authorizer;
        private readonly IPersistentConnectionManager persistantConnectionManager;

        public AuthConnectionManager(IAuthorizer authorizer, IPersistentConnectionManager persistantConnectionManager)
        {
            this.authorizer = authorizer;
            this.persistantConnectionManager = persistantConnectionManager;

            // Subscribed once for the manager's lifetime; these handlers drive re-authentication
            // and forward disconnects.
            this.persistantConnectionManager.Conected += OnPersistantConnectionManager_Conected;
            this.persistantConnectionManager.Disconnected += OnPersistantConnectionManager_Disconnected;
        }

        /// <summary>
        /// Method to handle persitent connection manager connected event.
        /// Here we authenticate again generially if persistent connection dropped and we have performed an autnetication.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPersistantConnectionManager_Conected(object sender, ConnectedEventArgs e)
        {
            // Only if a connection/connectionInfoProvider pair has already exists
            if (pool.ConnectionExists(e.Key) && providerDict.TryGetValue(e.Key, out var providers))
            {
                // This runs inside the persistent manager's event, so a drop during authentication
                // is only logged here and not raised to that manager.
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
                    pool.RemoveConnection(e.Key);
                }
            }
        }

        private void OnPersistantConnectionManager_Disconnected(object sender, DisconnectedEventArgs e)
        {
            // Forwarded unchanged, with the persistent manager's key and client.
            this.Disconnected?.Invoke(this, e);
        }

        #region Connection Getters
        /// <summary>
        /// Gets a new connection given the providers and the key. The pKeepAliveSeconds parameter is used
        /// to set keep alive seconds on the connection. This parameter may get deprecated since it is rarely used with multiple calls.
        /// providers is used if a new connection for the requested key has to be created.
        /// Authentication steps are not usually forced, but auth providers have to be supplied.
        /// </summary>
        /// <param name="providers"></param>
        /// <param name="key"></param>
        /// <param name="pKeepAliveSeconds"></param>
        /// <returns></returns>
        public ISyncClient GetConnection(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // Both providers are checked even when a pooled connection is returned, so invalid
            // arguments always fail the same way.
            if (providers.AuthInfoProvider == null)
            {
                throw new ConnectionMissingProviderException("IAuthProvider is null: supply valid provider in function");
            }
            if (providers.ConnectionInfoProvider == null)
            {
                throw new ConnectionMissingProviderException("ConnectionInfoProvider is null: supply valid provider in function");
            }

            // Return the requested connection
            if (pool.ConnectionExists(key))
            {
                return pool.GetConnection(key);
            }

            return CreateNewAuthenticatedConenction(providers, key, pKeepAliveSeconds);
        }

        /// <summary>
        /// Gets a new connection given the providers and the key. The pKeepAliveSeconds parameter is used
        /// to set keep alive seconds on the connection. This parameter may get deprecated since it is rarely used with multiple calls.
        /// providers is used if a new connection for the requested key has to be created.
        /// Authentication steps are not usually forced, but auth providers have to be supplied.
        /// </summary>
        /// <param name="providers"></param>
        /// <param name="key"></param>
        /// <param name="pKeepAliveSeconds"></param>
        /// <returns></returns>
        public async Task<ISyncClient> GetConnectionAsync(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // Runs the blocking call on the thread pool; creation can block for seconds per
            // attempt.
            return await Task.Run(() =>
            {
                return GetConnection(providers, key, pKeepAliveSeconds);
            });
        }

        #endregion

        #region Connection Creators
        /// <summary>
        /// Creates a new connection with the given providers and the key.
        /// This method i private and only used internally.
        /// </summary>
        /// <param name="providers"></param>
        /// <param name="key"></param>
        /// <param name="pKeepAliveSeconds"></param>
        /// <returns></returns>
        private ISyncClient CreateNewAuthenticatedConenction(AuthConnectionProviders providers, string key, int pKeepAliveSeconds)
        {
            // May return an existing persistent connection for the key. That connection is
            // authenticated again here, because it is not yet in this manager's pool.
            var connection = persistantConnectionManager.GetConnection(providers.ConnectionInfoProvider, key, pKeepAliveSeconds);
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

        /// <summary>
        /// Attemts to authorize & Authenticate the connection
        /// </summary>
        /// <param name="providers"></param>
        /// <param name="key"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private ISyncClient AuthorizeConnection(AuthConnectionProviders providers, string key, ISyncClient connection)
        {
            // Succeeds when at least one account logged on. Accounts that failed are dropped
            // silently.
            if (authorizer.Authenticate(providers.AuthInfoProvider, connection, out var successfullAuths, out var failedAuths))
            {
                // Authenticated
                connection.Connected -= this.OnConnectioConnected;
                // Handlers are removed before they are added, so repeated authentication of the
                // same client never stacks duplicate subscriptions.
                connection.Disconnected -= this.OnConnectionDisconnected;

                // Authenticated is raised once per successful account, before Conected.
                this.SendAuthEventsForeachInAuthInfoList(key, connection, successfullAuths);

                connection.Connected += this.OnConnectioConnected;
                connection.Disconnected += this.OnConnectionDisconnected;

                // Pool and providers are stored only after success, so a key whose logon failed is
                // never returned from the pool.
                pool.SetConnection(key, connection);
                // The latest providers replace older ones; reconnect logons use whichever were
                // supplied last.
                providerDict.AddOrUpdate(key, providers, (string k, AuthConnectionProviders oldValue) => {
                    return providers;
                });

                this.Conected?.Invoke(this, new ConnectedEventArgs(key, connection));

                return connection;
            }
            else
            {
                // Also reached when the provider returns an empty list.
                throw new ConnectionAuthenticationException("Auth info faild no valid auth info was provided");
            }
        }

        /// <summary>
        /// Raises one event per account; with an empty list nothing is raised.
        /// </summary>
        private void SendAuthEventsForeachInAuthInfoList(string key, ISyncClient connection, List<AuthInfo> successfullAuths)
        {
            foreach (var auth in successfullAuths)
            {
                this.Authenticated?.Invoke(this, new AuthenticationEventArgs(key, auth, connection));
            }
        }
        #endregion


        #region Connection Remover / Closer

        /// <summary>
        /// Removes a connection based on the key provided. This method can be time consuming due to waiting for connection close events. If time consuming operation is
        /// not an option you could use the RemoveConnectionFromPool(string key) and dispose client in your own thread.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if successful, false if error occured during close or conection does not exist</returns>
        public bool CloseAndRemoveConnection(string key)
        {
            // Returns true even when the key is unknown; false only when an exception was caught.
            try
            {
                if (pool.ConnectionExists(key))
                {
                    // Removed here first, so a Conected event from the persistent manager during
                    // close does not trigger a new logon.
                    pool.RemoveConnection(key);
                    // Providers are kept if the persistent close fails, so this manager's pool and
                    // its provider table can disagree for that key.
                    if (persistantConnectionManager.CloseAndRemoveConnection(key))
                    {
                        // No need to keep the providers in pool if no connection excists for key
                        providerDict.TryRemove(key, out var val);
                    }
               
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
        /// Removes a connection based on the key provided. This method can be time consuming due to waiting for connection close events. If time consuming operation is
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
        /// Removes a connection from the connection pool based on the key provided.
        /// This method is not time consuming since it only removes the object from the connection pool.
        /// The client should be closed seperetly from a seperat thread.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool RemoveAuthConnectionFromPool(string key)
        {
            try
            {
                // Only this manager's pool and providers are touched; the persistent connection
                // stays open and in its own pool.
                if (pool.ConnectionExists(key))
                {
                    pool.RemoveConnection(key);

                    // No need to keep the providers in pool if no connection excists for key
                    providerDict.TryRemove(key, out var val);
                 
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Removing auth connection failed", ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Enables/Disables connection creation. If connection craetion is disabeled connection creator will throw.
        /// </summary>
        public void EnableConnectionCreation(bool enable)
        {
            // The persistent manager is updated first; it is the one that actually refuses to
            // create connections.
            this.persistantConnectionManager.EnableConnectionCreation(enable);
            this.IsConnectionCreationEnabled = enable;
        }

        private void OnConnectioConnected(ISyncClient connection)
        {
            // Intentionally left blank
        }

        /// <summary>
        /// Detaches both handlers on drop; the next successful logon attaches them again.
        /// </summary>
        private void OnConnectionDisconnected(ISyncClient connection)
        {
            connection.Connected -= this.OnConnectioConnected;
            connection.Disconnected -= this.OnConnectionDisconnected;
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(AuthConnectionManager));
    }

    /// <summary>
    /// Unity extension that maps IAuthConnectionManager to its hidden implementation.
    /// </summary>
    public class ExternalAuthConnectionManager : UnityContainerExtension
    {
        protected override void Initialize()
        {
            this.Container.RegisterType<IAuthConnectionManager, AuthConnectionManager>();
        }
    }
}
