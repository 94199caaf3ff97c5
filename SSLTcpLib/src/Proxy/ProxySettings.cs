/*
 * Holds proxy host, port, credentials, protocol and auth scheme, and acts as an IWebProxy that
 * sends every destination through that one proxy and bypasses none.
 */
using System;
using System.Net;

namespace SSLTcpLib.Proxy
{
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
            // Credentials is a separately settable property, so assigning it later leaves User and
            // Password unchanged.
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
        /// The destination is ignored, and every request gets the same proxy Uri.
        /// </summary>
        public Uri GetProxy(Uri destination) => Proxy;

        /// <summary>
        /// Always false, so no host skips the proxy.
        /// </summary>
        public bool IsBypassed(Uri host) => false;
    }
}
