/*
 * Builds a new proxy setting on each call, with empty string fields, port 443, the HTTPS method
 * and no proxy authentication.
 */
namespace BelnoZo.Presentation.Provider
{
  using Connection.Proxy;

  public class ProxySettingsProvider : AuthenticatedConnection.Providers.ProxySettingsProvider
  {
    public override ProxySettings GetProxySettings()
    {
      ProxySettings pProxySettings = new ProxySettings(string.Empty, 443, string.Empty, string.Empty, ProxyMethods.HTTPS, ProxyAuthMethod.NONE);
      return pProxySettings;
    }
  }
}
