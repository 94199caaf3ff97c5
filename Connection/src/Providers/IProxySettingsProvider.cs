/*
 * Supplies proxy settings, read once per connection attempt.
 */
using SSLTcpLib.Proxy;

namespace Connection.Providers
{
    public interface IProxySettingsProvider
    {
        ProxySettings GetProxySettings();
    }
}
