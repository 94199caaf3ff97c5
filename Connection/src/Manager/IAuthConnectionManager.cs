/*
 * Public contract for keyed, authenticated connections, plus the pair of providers each key needs.
 */
using Connection.Events;
using Connection.Providers;
using Messaging.Client;
using System;
using System.Threading.Tasks;

namespace Connection.Manager
{
    /// <summary>
    /// Both fields must be non-null for GetConnection; the pair is stored per key for
    /// re-authentication after reconnects.
    /// </summary>
    public struct AuthConnectionProviders 
    {
        public IAuthInfoProvider AuthInfoProvider;
        public IConnectionInfoProvider  ConnectionInfoProvider;
    }

    public interface IAuthConnectionManager
    {
        bool IsConnectionCreationEnabled { get; }
        event EventHandler<ConnectedEventArgs> Conected;
        event EventHandler<DisconnectedEventArgs> Disconnected;
        event EventHandler<AuthenticationEventArgs> Authenticated;

        bool CloseAndRemoveConnection(string key);
        /// <summary>
        /// Returns a pooled client, or creates and authenticates one, throwing when creation is
        /// disabled or fails.
        /// </summary>
        ISyncClient GetConnection(AuthConnectionProviders providers, string key, int pKeepAliveSeconds);
        Task<ISyncClient> GetConnectionAsync(AuthConnectionProviders providers, string key, int pKeepAliveSeconds);
        Task<bool> CloseAndRemoveConnectionAsync(string key);

        void EnableConnectionCreation(bool enable);
    }
}
