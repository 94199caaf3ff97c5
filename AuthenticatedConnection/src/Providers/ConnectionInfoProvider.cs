/*
 * Hands out a fixed ConnectionSettings built from host name, port and secure flag. Because the
 * settings are a struct, each call returns a copy. Subclasses may override GetConnectionSettings
 * or use the protected constructor, which leaves the settings at their defaults.
 */
using AuthenticatedConnection.Data;
using AuthenticatedConnection.Manager;
using AuthenticatedConnection.Subscribe;

namespace AuthenticatedConnection.Providers
{
    public class ConnectionInfoProvider : IConnectionInfoProvider
    {
        private ConnectionSettings settings;

        protected ConnectionInfoProvider(){}

        public ConnectionInfoProvider(string hostName, int port, bool secure)
        {
            this.settings.HostName = hostName;
            this.settings.Port = port;
            this.settings.Secure = secure;
        }

        public virtual ConnectionSettings GetConnectionSettings()
        {
            return this.settings;
        }
    }
}
