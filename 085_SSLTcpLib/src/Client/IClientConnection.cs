using System;
using System.Net;
using Connection.Client;

namespace Connection
{
    /// <summary>
    /// Each connection carries a Guid so handlers can tell clients apart.
    /// </summary>
    public interface IClientConnection
    {
        Guid ID { get; }
        IPAddress IP { get; }

        event ConnectionHandler Connected;

        event ConnectionError Error;

        event DisconnectedEventHandler Disconnected;

        event DataTransfer DataReceived;

        ConnectionStatus GetStatus();

        void Close();

        /// <summary>
        /// Proxy, TLS use and keep-alive interval are all chosen per call.
        /// </summary>
        void Connect(ConnectionInfo connectionInfo);

        void Send(byte[] data);
    }
}
