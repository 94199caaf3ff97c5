/*
 * Proxy protocol choices and proxy authentication schemes that ProxySettings records.
 */
namespace SSLTcpLib.Proxy
{
    public enum ProxyMethods
    {
        None,
        SOCKS4,
        SOCKS5,
        HTTP,
        TELNET,
        LOCAL
    }

    public enum ProxyAuthMethod
    {
        None,
        Basic,
        Ntlm,
        Unknown,
        Err
    }
}
