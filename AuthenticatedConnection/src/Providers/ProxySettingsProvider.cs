/*
 * Abstract base that leaves the proxy settings for each connect to subclasses.
 */
using Connection.Proxy;

namespace AuthenticatedConnection.Providers
{
    public abstract class ProxySettingsProvider : IProxySettingsProvider
    {
        public abstract ProxySettings GetProxySettings();
    }

}
