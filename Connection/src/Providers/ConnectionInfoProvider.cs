/*
 * Returns fixed connection settings given at construction; GetConnectionSettings is virtual, so
 * subclasses can compute them instead.
 */
using Connection.Data;

namespace Connection.Providers
{
    public class ConnectionInfoProvider : IConnectionInfoProvider
    {
        private ConnectionSettings settings;

        /// <summary>
        /// Leaves settings at their defaults: null host, port 0, Secure false.
        /// </summary>
        protected ConnectionInfoProvider() { }

        public ConnectionInfoProvider(string hostName, int port, bool secure)
        {
            settings.HostName = hostName;
            settings.Port = port;
            settings.Secure = secure;
        }

        public virtual ConnectionSettings GetConnectionSettings()
        {
            return settings;
        }
    }
}
