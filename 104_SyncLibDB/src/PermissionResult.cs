namespace SyncLib.DB
{
    /// <summary>
    /// Access is 0, so the default value grants access.
    /// </summary>
    public enum PermissionResult : int
    {
        Access = 0,
        AccessOnChild,
        Locked,
        NoAccess,
        // Added: members that callers use and no copy of this enum declared.
        Admin,
        Allowed,
        Denied,
        Deny,
        Full,
        Granted,
        Limited,
        ReadOnly,
    }
}
