/*
 * Contract for fetching account details by token; certKey may be omitted.
 */
namespace ClientAPI.Account
{
    public interface IAccountApi
    {
        AccountInfo GetAccountInfo(string token, bool getExtendedInfo, string certKey = null);
    }
}
