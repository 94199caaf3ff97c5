/*
 * Public contract that callers implement and pass to Crypter.SetOSCredentialCrypter to serve its
 * OS-credential methods.
 */
namespace Encryption
{
    public interface IOSCredentialCrypter
    {
        byte[] decrypt(byte[] pCipherData);

        string decrypt(string pBase64CipherText);

        byte[] encrypt(byte[] pClearData);

        string encrypt(string pClearText);
    }
}
