namespace SyncLib.DB
{
    /// <summary>
    /// Owner is 0, so it is the default value.
    /// </summary>
    public enum AccountType : int
    {
        Owner = 0,
        Guest = 1,
        Admin = 2,
        None = 3,
        // Added: members that callers use and no copy of this enum declared.
        Administrator = 4,
        ANONYMOUS = 5,
        GUEST = 6,
        Remote = 7,
        SuperUser = 8,
        Unknown = 9,
        User = 10,
    }
}
