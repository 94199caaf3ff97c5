/*
 * Account roles; values follow declaration order, so Owner is zero and None last.
 */
namespace SyncLib.DB
{
    public enum AccountType
    {
        Owner,
        Guest,
        Admin,
        None
    }
}
