/*
 * Encrypts with the public RSA key of an X509Certificate2 and decrypts with its private key, using
 * PKCS#1 v1.5 padding because the OAEP flag is false. The string forms wrap the byte forms with
 * UTF-8 and base64.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Encryption
{
    internal class RsaCrypter : ICertificateCrypter
    {
        /// <summary>
        /// This is one RSA operation, so input must fit in one block: the key size in bytes minus
        /// 11, e.g. 245 bytes for a 2048-bit key. Any failure, including a key that is not an
        /// RSACryptoServiceProvider, is rethrown as CryptographicException with the cause as inner
        /// exception.
        /// </summary>
        public byte[] encrypt(byte[] pClearData, X509Certificate2 pCert)
        {
            try
            {
                var cryptoServiceProvider = (RSACryptoServiceProvider)pCert.PublicKey.Key;
                if (cryptoServiceProvider == null)
                    throw new CryptographicException("RSACryptoServiceProvider could not be created");

                return cryptoServiceProvider.Encrypt(pClearData, false);
            }
            catch (System.Exception lEx)
            {
                throw new System.Security.Cryptography.CryptographicException("Unable to encrypt data.", lEx);
            }
        }

        /// <summary>
        /// Exceptions from the byte form are wrapped a second time here.
        /// </summary>
        public string encrypt(string pClearText, X509Certificate2 pCert)
        {
            try
            {
                byte[] bytValue;
                byte[] bytEncrypted;
                bytValue = Encoding.UTF8.GetBytes(pClearText);
                bytEncrypted = encrypt(bytValue, pCert);

                if (bytEncrypted.Length == 0)
                    return string.Empty;
                else
                    return System.Convert.ToBase64String(bytEncrypted);
            }
            catch (System.Exception lEx)
            {
                throw new System.Security.Cryptography.CryptographicException("Unable to encrypt data.", lEx);
            }
        }

        /// <summary>
        /// Needs a certificate that carries its private key; otherwise a CryptographicException is
        /// thrown.
        /// </summary>
        public byte[] decrypt(byte[] pCipherData, X509Certificate2 pCert)
        {
            try
            {
                if (!pCert.HasPrivateKey)
                    throw new CryptographicException("Private key not contained within certificate.");

                var cryptoServiceProvider = (RSACryptoServiceProvider)pCert.PrivateKey;
                if (cryptoServiceProvider == null)
                    throw new CryptographicException("RSACryptoServiceProvider could not be created");

                return cryptoServiceProvider.Decrypt(pCipherData,  false);
            }
            catch (System.Exception lEx)
            {
                throw new System.Security.Cryptography.CryptographicException("Unable to encrypt data.", lEx);
            }
        }

        /// <summary>
        /// This method has no try/catch, so malformed base64 surfaces as FormatException while
        /// decryption failures arrive as CryptographicException.
        /// </summary>
        public string decrypt(string pBase64CipherText, X509Certificate2 pCert)
        {
            byte[] bytValue;
            byte[] bytDecrypted;
            bytValue = System.Convert.FromBase64String(pBase64CipherText);
            bytDecrypted = decrypt(bytValue, pCert);
            if (bytDecrypted.Length == 0)
                return string.Empty;
            else
                return Encoding.UTF8.GetString(bytDecrypted);
        }
    }
}
