namespace Utilities
{
    /// <summary>
    /// Written from its caller (ProxyManager.proxyWorks): what a test request through a proxy showed.
    /// </summary>
    public enum ConnectionStatusOverProxy
    {
        DestinationReachable,
        ProxyAuthenticationRequired,
        DestinationUnreachable,

        // Names the presentation layer (068 ProxyCreator, ProxySettingsController) uses for the same results.
        Works = DestinationReachable, CAN_CONNECT = DestinationReachable,
        WrongCredentials = ProxyAuthenticationRequired,
        Failed = DestinationUnreachable, PROXY_CAN_NOT_ACCESS = DestinationUnreachable
    }
}
