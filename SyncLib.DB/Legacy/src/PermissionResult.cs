/*
 * Outcomes of a permission check; Access is zero, the default value.
 */
namespace SyncLib.DB
{
    public enum PermissionResult
    {
        Access,
        AccessOnChild,
        Locked,
        NoAccess
    }
}
