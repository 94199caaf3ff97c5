/*
 * Contract that exchanges an email and encrypted password for a token string.
 */
namespace ClientAPI.Logon
{
    public interface ILogonApi
    {
        string Logon(string email, string encryptedPassword);
    }
}
