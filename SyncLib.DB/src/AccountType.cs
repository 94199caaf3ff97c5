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
        // Added: members that callers use and no copy of this enum declared. The names that mean a kind the server
        // sends (065 Permission.Status) are that kind: 001 ranks Admin > SuperUser (Owner) > User (Guest).
        Administrator = Admin,
        ANONYMOUS = 5,
        GUEST = Guest,
        Remote = 7,
        SuperUser = Owner,
        Unknown = 9,
        User = Guest,
    }
}
