/*
 * Static entry point that holds one IConnectionProvider chosen by SetConnection and hands out
 * servers, clients and bandwidth managers from it, so SetConnection must run before any Get
 * method.
 */
using SSLTcpLib.Bandwidth;
using SSLTcpLib.Client;
using SSLTcpLib.Server;

namespace SSLTcpLib
{
    public static class ConnectionFactory
    {
        /// <summary>
        /// Null until SetConnection runs, so calling the Get methods before that throws
        /// NullReferenceException.
        /// </summary>
        private static IConnectionProvider Provider;

        /// <summary>
        /// Replaces any earlier provider, and every later Get call uses the new instance.
        /// </summary>
        public static void SetConnection<T>() where T : IConnectionProvider, new()
        {
            Provider = new T();
        }

        public static IServerConnection GetServer()
        {
            return Provider.GetServer();
        }

        public static IClientConnection GetClient()
        {
            return Provider.GetClient();
        }

        public static IBandwidthManager GetBandwidthManager()
        {
            return Provider.GetBandWidthManager();
        }
    }
}
