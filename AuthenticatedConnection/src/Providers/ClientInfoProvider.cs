/*
 * Base for supplying the client version and location fields that CreateConnection copies into each
 * connect request.
 */
using Connection.Client;

namespace AuthenticatedConnection.Providers
{
    public abstract class ClientInfoProvider : IClientInfoProvider
    {
        public abstract ConnectionInfo GetClientInfoSettings();
    }
}
