namespace Utilities
{
    /// <summary>
    /// Proxy authentication kind. Unknown and Err are not schemes; they report a failed detection.
    /// </summary>
    public enum ProxyAuthMethod
    {
        None,
        Basic,
        Ntlm,
        Unknown,
        Err
    }
}
