/*
 * Supplies the ProxySettings placed into every new connection's ConnectionInfo.
 */
using Connection.Proxy;

namespace AuthenticatedConnection.Providers
{
    public interface IProxySettingsProvider
    {
        ProxySettings GetProxySettings();
    }
}
