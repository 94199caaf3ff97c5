/*
 * Factory for this websocket implementation. Each call returns a new BandwidthManager or
 * OutClient; server connections are not offered, so GetServer throws NotSupportedException.
 */
using System;
using Connection.Bandwidth;
using Connection.Server;
using Connection.WebSocketSharp.Bandwidth;
using Connection.WebSocketSharp.Client;

namespace Connection.WebSocketSharp
{
    public class ConnectionProvider: IConnectionProvider
    {
        public IBandwidthManager GetBandWidthManager()
        {
            return new BandwidthManager();
        }

        public IClientConnection GetClient()
        {
            return new OutClient();
        }

        public IServerConnection GetServer()
        {
            throw new NotSupportedException();
        }
    }
}
