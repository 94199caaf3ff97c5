/*
 * Access levels; None is zero, so default(AccessType) is None.
 */
namespace SyncLib.DB
{
    public enum AccessType
    {
        ReadWrite = 1,
        ReadOnly = 2,
        None = 0,
    }
}
