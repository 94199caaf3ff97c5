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
        // Access levels 011 PermissionHelper grades a required AccessType against.
        Admin,
        Full,
        ReadOnly,
        Deny,
        // Added: members that callers (027, 039) use and no copy of this enum declared.
        Allowed,
        Denied,
        Granted,
        Limited
    }
}
