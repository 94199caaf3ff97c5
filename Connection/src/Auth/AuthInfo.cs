/*
 * User name and logon token pair that Authorizer sends for one account.
 */
namespace Connection.Auth
{
    public struct AuthInfo
    {
        public string UserName;
        public string Token;
    }
}
