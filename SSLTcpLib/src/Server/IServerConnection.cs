/*
 * Contract for a listening server: Start listens on an address and port with keep-alive,
 * ClientConnected reports each new client, and Stop ends it.
 */
using System;
using System.Net;

namespace SSLTcpLib.Server
{
    public interface IServerConnection
    {
        void Stop();
        void Start(IPAddress any, int pPort, int pKeepAliveSeconds);
        event ConnectionHandler ClientConnected;
        event EventHandler started;
        event EventHandler StateChanged;
    }
}
