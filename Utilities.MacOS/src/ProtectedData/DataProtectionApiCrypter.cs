using System;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.ProtectedData
{
    /// <summary>
    /// Written from its callers (054 OSCredentialCrypter, 056 AppConfig): the macOS OS-credential crypter. It protects
    /// data for the current user with the framework's data protection (Mono keeps the user's key under
    /// ~/.config/.mono/keypairs, the folder 033's OSCredentials names). Text goes as UTF-16 and Base64, as on Windows;
    /// null or empty text passes unchanged; every failure is a CryptographicException wrapping the cause.
    /// </summary>
    public class DataProtectionApiCrypter : Encryption.IOSCredentialCrypter
    {
        public byte[] encrypt(byte[] pClearData)
        {
            try
            {
                return System.Security.Cryptography.ProtectedData.Protect(pClearData, null, DataProtectionScope.CurrentUser);
            }
            catch (Exception e)
            {
                throw new CryptographicException("Unable to encrypt data.", e);
            }
        }

        public byte[] decrypt(byte[] pCipherData)
        {
            try
            {
                return System.Security.Cryptography.ProtectedData.Unprotect(pCipherData, null, DataProtectionScope.CurrentUser);
            }
            catch (Exception e)
            {
                throw new CryptographicException("Unable to decrypt data.", e);
            }
        }

        public string encrypt(string pClearText)
        {
            return string.IsNullOrEmpty(pClearText) ? pClearText : Convert.ToBase64String(encrypt(Encoding.Unicode.GetBytes(pClearText)));
        }

        public string decrypt(string pBase64CipherText)
        {
            if (string.IsNullOrEmpty(pBase64CipherText))
                return pBase64CipherText;
            try
            {
                return Encoding.Unicode.GetString(decrypt(Convert.FromBase64String(pBase64CipherText)));
            }
            catch (FormatException e)
            {
                throw new CryptographicException("Unable to decrypt data.", e);
            }
        }
    }
}
