/*
 * Returns the connection settings captured at construction, so the container can expose a caller's
 * ConnectionInfo through the provider interface.
 */
using AuthenticatedConnection.Providers;
using Connection.Client;

namespace ClientConnection.Provider
{
    public class ClientInfoProvider : AuthenticatedConnection.Providers.ClientInfoProvider
    {
        private readonly ConnectionInfo clientInfo;

		public ClientInfoProvider(ConnectionInfo clientInfo)
        {
            this.clientInfo = clientInfo;
        }

        public override ConnectionInfo GetClientInfoSettings()
        {
            return clientInfo;
        }
    }
}
