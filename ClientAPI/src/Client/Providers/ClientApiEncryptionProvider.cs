/*
 * Implements the encryption provider by passing each string straight to Crypter's OS-credential
 * encrypt or decrypt call, keeping no state.
 */
using Encryption;

namespace ClientAPI.Client.Providers
{
    public class ClientApiEncryptionProvider : ClientAPI.Providers.IEncryptionProvider
    {
        public string Decrypt(string value)
        {
            return Crypter.decryptWithOSCredential(value);
        }

        public string Encrypt(string value)
        {
            return Crypter.encryptWithOSCredential(value);
        }
    }
}
