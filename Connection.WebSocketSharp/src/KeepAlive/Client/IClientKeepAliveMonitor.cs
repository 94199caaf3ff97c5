/*
 * Contract for ClientKeepAliveMonitor: a restartable timeout that raises TimeoutReceived.
 */
using System;

namespace Connection.WebSocketSharp.KeepAlive.Client
{
    internal interface IClientKeepAliveMonitor
    {
        event System.EventHandler TimeoutReceived;

        void Dispose();
        void Reset();
        void Start();
        void Stop();
    }
}
