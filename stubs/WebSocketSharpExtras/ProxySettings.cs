// Stand-in for the proxy types of the private websocket-sharp fork (WebSocketSharp.ProxySettings, ProxyMethods,
// ProxyAuthMethod), which WebSocketSharp-netstandard 1.0.1 does not have. Written from 038 ProxySettingsExtensions.
namespace WebSocketSharp
{
    public enum ProxyMethods { None, SOCKS4, SOCKS5, HTTP, TELNET, LOCAL }

    public enum ProxyAuthMethod { None, Basic, Ntlm, Unknown, Err }

    public class ProxySettings
    {
        public string Host { get; }
        public int Port { get; }
        public string User { get; }
        public string Password { get; }
        public ProxyMethods Method { get; }
        public ProxyAuthMethod AuthMethod { get; }

        public ProxySettings(string host, int port, string user, string password, ProxyMethods method, ProxyAuthMethod authMethod)
        {
            Host = host;
            Port = port;
            User = user;
            Password = password;
            Method = method;
            AuthMethod = authMethod;
        }
    }
}
