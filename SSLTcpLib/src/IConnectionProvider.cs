/*
 * Pluggable backend that creates the client, server and bandwidth manager objects that
 * ConnectionFactory hands out.
 */
using SSLTcpLib.Bandwidth;
using SSLTcpLib.Client;
using SSLTcpLib.Server;

namespace SSLTcpLib
{
    public interface IConnectionProvider
    {
        IClientConnection GetClient();

        IServerConnection GetServer();

        IBandwidthManager GetBandWidthManager();
    }
}
