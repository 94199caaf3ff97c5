/*
 * Internal contract for password-based encryption, implemented by RijndaelCrypter and called
 * through Crypter.
 */
namespace Encryption
{
    internal interface IPasswordCrypter
    {
        string encrypt(string pString, string pPassword);
        string decrypt(string pString, string pPassword);

        byte[] encrypt(byte[] clearData, string Password);
        byte[] decrypt(byte[] cipherData, string Password);
    }
}
