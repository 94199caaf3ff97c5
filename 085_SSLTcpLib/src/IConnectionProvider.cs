using Connection.Bandwidth;
using Connection.Client;
using Connection.Server;

namespace Connection
{
    /// <summary>
    /// One implementation supplies every connection type that ConnectionFactory hands out.
    /// </summary>
    public interface IConnectionProvider
    {
        IClientConnection GetClient();

        IServerConnection GetServer();

        IBandwidthManager GetBandWidthManager();
    }
}
