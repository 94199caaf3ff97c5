/*
 * Event arguments for ServerKeepAliveMonitor.TimeoutReceived. They carry every client found
 * expired in one timer tick, and the list is stored as given.
 */
using System.Collections.Generic;
using Connection.WebSocketSharp.Client;

namespace Connection.WebSocketSharp.KeepAlive
{
    internal class KeepAliveTimeOut : System.EventArgs
    {
        public List<IWebSocketSharpClientConnection> ExpiredClients { get; private set; }

        public KeepAliveTimeOut(List<IWebSocketSharpClientConnection> expiredClients)
        {
            ExpiredClients = expiredClients;
        }
    }
}
