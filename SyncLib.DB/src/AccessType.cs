namespace SyncLib.DB
{
    /// <summary>
    /// The numbers do not rise with privilege: ReadWrite is 1, PreviewOnly is 3.
    /// </summary>
    public enum AccessType : int
    {
        Admin = 5,
        LicenseExpired = 4,
        PreviewOnly = 3,
        ReadOnly = 2,
        ReadWrite = 1,
        None = 0,
        // Added: members that callers use and no copy of this enum declared.
        Allow = 6,
        // No access: the grant 001 gives a path no permission covers is the None its readers compare with.
        Deny = None,
        Forbidden = None,
        Invalid = -1,
        Read = 9,
        // The grant that lets a root permission cover its children (001 PathPermissions) is the one a logged-on
        // write permission gives (PathPermission.HighestAccessType).
        Write = Allow,
    }
}
