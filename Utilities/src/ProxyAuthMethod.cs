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
        Err,
        // Names the business layer (065 Settings, SyncScriptBuilder) uses: older names of the same kinds, and
        // Detect (not chosen yet: find out) and System (the system's own proxy credentials).
        NoAuth = None,
        NTLM = Ntlm,
        Error = Err,
        UnknownServer = Unknown,
        Detect,
        System,
        // Added: the name the presentation layer (068 ProxyCreator) uses.
        BASIC_AUTH = Basic
    }
}
