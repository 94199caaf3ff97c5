/*
 * Encrypts and decrypts data with the Windows data protection API scoped to the current user.
 * Ciphertext can therefore only be decrypted under the same user account and with the same fixed
 * entropy bytes. The string overloads convert text to UTF-16 bytes and Base64 and then call the
 * byte overloads. Any failure is rethrown as a CryptographicException that wraps the cause.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.Windows
{
    public class OSCredentialCrypter : IOSCredentialCrypter
    {
        // Trivial salt-value
        static readonly byte[] c_arrEntropy = Encoding.Unicode.GetBytes("<ENTROPY_PLACEHOLDER>");

        public byte[] encrypt(byte[] pClearData)
        {
            try
            {
                return ProtectedData.Protect(pClearData, c_arrEntropy, DataProtectionScope.CurrentUser);
            }
            catch (Exception e)
            {
                throw new CryptographicException("Unable to encrypt data.", e);
            }
        }

        public string encrypt(string pClearText)
        {
            try
            {
                // Null and empty text pass through unchanged instead of being encrypted, and
                // decrypt does the same.
                if (string.IsNullOrEmpty(pClearText)) return pClearText;
                var bytes = Encoding.Unicode.GetBytes(pClearText);
                // A failure here is wrapped twice, once by the byte overload and again by this
                // catch.
                return Convert.ToBase64String(encrypt(bytes));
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
                return ProtectedData.Unprotect(pCipherData, c_arrEntropy, DataProtectionScope.CurrentUser);
            }
            catch (Exception e)
            {
                throw new CryptographicException("Unable to encrypt data.", e);
            }
        }

        public string decrypt(string pBase64CipherText)
        {
            try
            {
                if (string.IsNullOrEmpty(pBase64CipherText)) return pBase64CipherText;
                var cipher = Convert.FromBase64String(pBase64CipherText);
                var clearBytes = decrypt(cipher);
                return Encoding.Unicode.GetString(clearBytes);
            }
            catch (Exception e)
            {
                throw new CryptographicException("Unable to encrypt data.", e);
            }
        }
    }
}
