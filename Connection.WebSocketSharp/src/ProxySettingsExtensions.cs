/*
 * Converts the application's proxy settings to the WebSocketSharp type. Each enum is matched by
 * member name; when no name matches, TryParse leaves the default value and its false result is
 * ignored.
 */
using Connection.Proxy;
using System;

namespace Connection.WebSocketSharp
{
    static class ProxySettingsExtensions
    {
        public static global::WebSocketSharp.ProxySettings GetWebSocketSharpProxySettings(this ProxySettings pProxySettings)
        {
            Enum.TryParse(pProxySettings.Method.ToString(), out global::WebSocketSharp.ProxyMethods lMethod);
            Enum.TryParse(pProxySettings.AuthMethod.ToString(), out global::WebSocketSharp.ProxyAuthMethod lAuthMethod);
            return new global::WebSocketSharp.ProxySettings(pProxySettings.Host, pProxySettings.Port, pProxySettings.User, pProxySettings.Password, lMethod, lAuthMethod);
        }
    }
}
