/*
 * Access levels with fixed numbers; an unset AccessType defaults to PreviewOnly (0).
 */
namespace ClientAPI
{
    public enum AccessType
    {
        PreviewOnly = 0,
        ReadOnly = 1,
        ReadWrite = 2,
        None = 3,
        LicenseExpired = 4,
        Locked = 5
    }
}
