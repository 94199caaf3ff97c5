/*
 * Internal contract for keyed, self-reconnecting connections without authentication.
 */
using Connection.Providers;
using Messaging.Client;
using SSLTcpLib;
using SSLTcpLib.Proxy;
using System;
using System.Threading.Tasks;
using Connection.Events;

namespace Connection.Manager
{
    interface IPersistentConnectionManager
    {
        bool IsConnectionCreationEnabled { get;}
        event EventHandler<ConnectedEventArgs> Conected;
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Returns the pooled client for the key or creates one; Conected fires only on creation.
        /// </summary>
        ISyncClient GetConnection(IConnectionInfoProvider ConnectionInfoProvider, string key, int pKeepAliveSeconds);
        Task<ISyncClient> GetConnectionAsync(IConnectionInfoProvider ConnectionInfoProvider, string key, int pKeepAliveSeconds);
        /// <summary>
        /// True also when the key is unknown; closing this way suppresses automatic reconnect.
        /// </summary>
        bool CloseAndRemoveConnection(string key);
        Task<bool> CloseAndRemoveConnectionAsync(string key);

        void EnableConnectionCreation(bool enable);
    }
}
