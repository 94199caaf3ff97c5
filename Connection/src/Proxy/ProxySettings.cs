// Connection core: proxy settings a client connection uses (template: 085 SSLTcpLib.Proxy; users 025, 038, 061).
using System;
using System.Net;

namespace Connection.Proxy
{
    public enum ProxyMethods { None, SOCKS4, SOCKS5, HTTP, TELNET, LOCAL }

    public enum ProxyAuthMethod { None, Basic, Ntlm, Unknown, Err }

    /// <summary>
    /// Implements IWebProxy, so it can be passed wherever .NET expects a web proxy, while also
    /// carrying the proxy method and authentication kind.
    /// </summary>
    public class ProxySettings : IWebProxy
    {
        private readonly Uri Proxy;
        public string Host { get; protected set; }
        public int Port { get; protected set; }
        public string User { get; protected set; }
        public string Password { get; protected set; }
        public ProxyMethods Method { get; protected set; }
        public ProxyAuthMethod AuthMethod { get; protected set; }

        public ProxySettings(string pProxyHost, int pProxyPort, string pProxyUser, string pProxyPass,
            ProxyMethods pProxyMethod, ProxyAuthMethod pProxyAuthMethod)
        {
            Proxy = new Uri($"{pProxyHost}:{pProxyPort}");
            // Credentials can be replaced later through IWebProxy, whereas User and Password keep
            // the constructor's values.
            Credentials = new NetworkCredential(pProxyUser, pProxyPass);
            Host = pProxyHost;
            Port = pProxyPort;
            User = pProxyUser;
            Password = pProxyPass;
            Method = pProxyMethod;
            AuthMethod = pProxyAuthMethod;
        }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// Every destination gets the same proxy Uri.
        /// </summary>
        public Uri GetProxy(Uri destination) => Proxy;

        /// <summary>
        /// No host bypasses the proxy.
        /// </summary>
        public bool IsBypassed(Uri host) => false;
    }
}
