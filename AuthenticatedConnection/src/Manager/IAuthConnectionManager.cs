using AuthenticatedConnection.Events;
using AuthenticatedConnection.Providers;
using AuthenticatedConnection.Subscribe;
using Messaging.Client;
using System;
using System.Threading.Tasks;

namespace AuthenticatedConnection.Manager
{
    /// <summary>
    /// Taken from 080's Connection.Manager copy (the only one in the tree): both fields are required.
    /// </summary>
    public struct AuthConnectionProviders
    {
        public IAuthInfoProvider AuthInfoProvider;
        public IConnectionInfoProvider ConnectionInfoProvider;
    }

    /// <summary>
    /// Interface for connection manager that uses authentication on top of the main connection to make a seperation of connection from authentication more apperant.
    /// This interface is meant for usage of authentication with SyncLib project.
    /// </summary>
    public interface IAuthConnectionManager
    {
        bool IsConnectionCreationEnabled { get;}

        event EventHandler<AuthenticationEventArgs> Authenticated;
        event EventHandler<ConnectedEventArgs> Conected;
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Keep-alive defaults to 600 seconds and is applied only when a new connection is created
        /// for the key.
        /// </summary>
        ISyncClient GetConnection(AuthConnectionProviders providers, string key, int pKeepAliveSeconds = 600);
        Task<ISyncClient> GetConnectionAsync(AuthConnectionProviders providers, string key, int pKeepAliveSeconds = 600);

        bool CloseAndRemoveConnection(string key);
        Task<bool> CloseAndRemoveConnectionAsync(string key);
        /// <summary>
        /// Only forgets the key locally; the underlying persistent connection stays open.
        /// </summary>
        bool RemoveAuthConnectionFromPool(string key);

        void EnableConnectionCreation(bool enable);
    }
}
