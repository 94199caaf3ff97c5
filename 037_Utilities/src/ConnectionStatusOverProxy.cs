namespace Utilities
{
    /// <summary>
    /// Written from its caller (ProxyManager.proxyWorks): what a test request through a proxy showed.
    /// </summary>
    public enum ConnectionStatusOverProxy
    {
        DestinationReachable,
        ProxyAuthenticationRequired,
        DestinationUnreachable
    }
}
