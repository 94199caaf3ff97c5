/*
 * Supplies the ConnectionInfo whose client and location fields PersistentConnectionManager reuses
 * when connecting.
 */
using Connection.Client;

namespace AuthenticatedConnection.Providers
{
    public interface IClientInfoProvider
    {
        ConnectionInfo GetClientInfoSettings();
    }
}
