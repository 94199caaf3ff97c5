/*
 * Contract for one client connection with a Guid and remote address: Connect opens it, optionally
 * through a proxy and a secure channel with keep-alive, Send writes bytes, and events report
 * connecting, errors, incoming data and disconnection.
 */
using System;
using System.Net;
using SSLTcpLib.Proxy;

namespace SSLTcpLib.Client
{
    public interface IClientConnection
    {
        Guid ID { get; }
        IPAddress IP { get; }

        event ConnectionHandler connected;

        event ConnectionError error;

        event DisconnectedEventHandler disconnected;

        event DataTransfer dataReceived;

        ConnectionStatus GetStatus();

        void Close();

        void Connect(string pHostname, int pPort, ProxySettings pProxySettings, bool pSecure, int pKeepAliveSeconds);

        void Send(byte[] data);
    }
}
