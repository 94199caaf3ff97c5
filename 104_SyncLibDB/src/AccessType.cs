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
        None = 0
    }
}
