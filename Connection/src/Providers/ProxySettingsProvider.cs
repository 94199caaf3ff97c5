/*
 * Base for the proxy settings passed to each Connect call.
 */
using SSLTcpLib.Proxy;

namespace Connection.Providers
{
    public abstract class ProxySettingsProvider : IProxySettingsProvider
    {
        public abstract ProxySettings GetProxySettings();
    }
}
