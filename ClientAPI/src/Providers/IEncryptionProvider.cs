/*
 * Contract for a two-way string cipher; LogonApi calls Decrypt before sending a password.
 */
namespace ClientAPI.Providers
{
    public interface IEncryptionProvider
    {
        string Encrypt(string value);
        string Decrypt(string value);
    }
}
