/*
 * Proxy provider registered by the container; it always reports null and supplies no proxy
 * settings.
 */
using AuthenticatedConnection.Providers;
using Connection.Proxy;

namespace ClientConnection.Provider
{
    public class ProxySettingsProvider : AuthenticatedConnection.Providers.ProxySettingsProvider
    {
        public override ProxySettings GetProxySettings()
        {
            return null;
        }
    }
}
