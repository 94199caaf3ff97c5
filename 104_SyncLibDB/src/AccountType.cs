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
        None = 3
    }
}
