/*
 * Contract for the server-side monitor. It tracks client connections by ID, lets callers refresh
 * them, and reports clients that have stayed silent past the expiration interval.
 */
using System;
using Connection.WebSocketSharp.Client;

namespace Connection.WebSocketSharp.KeepAlive.Server
{
    internal interface IServerKeepAliveMonitor
    {
        event EventHandler<KeepAliveTimeOut> TimeoutReceived;

        void AddConnection(IWebSocketSharpClientConnection client);
        void Dispose();
        void KeepClientAlive(Guid id);
        void KeepClientAlive(IWebSocketSharpClientConnection client);
        void Reset();
        void Start();
        void Stop();
    }
}
