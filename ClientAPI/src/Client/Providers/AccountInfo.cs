/*
 * Identifies an account by email and token and records whether it is logged on.
 */
namespace ClientAPI.Client.Providers
{
    public struct AccountInfo
    {
        public string Email;
        public string Token;
        public bool IsLoggedOn;
    }
}
