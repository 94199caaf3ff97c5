using AuthenticatedConnection.Collection;
using AuthenticatedConnection.Events;
using AuthenticatedConnection.Factory;
using AuthenticatedConnection.Providers;
using Connection;
using Logging;
using Messaging.Client;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace AuthenticatedConnection.Manager
{
    /// <summary>
    /// Interface for connection manager that deals with simplifyed handling of connections.
    /// This CM does not supoort any authentication. Authentication managemnt is managed by 
    /// the authenticated version of the coenction manager.
    /// </summary>
    public interface IPersistentConnectionManager
    {
        /// <summary>
        /// This manager knows nothing of accounts. When creation is disabled, new keys fail but
        /// pooled connections are still returned.
        /// </summary>
        bool IsConnectionCreationEnabled { get; }

        IConnectionFactory connectionFacory { get; }
        IClientInfoProvider clientInfoProvider { get; }
        IProxySettingsProvider proxyProvider { get; }
        

        event EventHandler<ConnectedEventArgs> Conected;
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Blocks while creating, up to five attempts of 60 s each; the default keep-alive is 600
        /// seconds.
        /// </summary>
        ISyncClient GetConnection(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds = 600);
        Task<ISyncClient> GetConnectionAsync(IConnectionInfoProvider connectionInfoProvider, string key, int pKeepAliveSeconds = 600);

        bool CloseAndRemoveConnection(string key);
        Task<bool> CloseAndRemoveConnectionAsync(string key);

        void EnableConnectionCreation(bool enable);
    }
}
