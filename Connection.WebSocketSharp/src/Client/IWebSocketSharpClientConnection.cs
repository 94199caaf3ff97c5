/*
 * Adds the liveness checks that ServerKeepAliveMonitor calls on each client.
 */
using Connection.Client;

namespace Connection.WebSocketSharp.Client
{
    internal interface IWebSocketSharpClientConnection: IClientConnection
    {
        bool Ping();
        bool IsAlive();
    }
}
