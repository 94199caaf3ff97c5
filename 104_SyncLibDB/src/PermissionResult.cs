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
        NoAccess
    }
}
