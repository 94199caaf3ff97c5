/*
 * Encrypts data with a certificate's RSA public key and decrypts it with the certificate's private
 * key, using PKCS#1 v1.5 padding. The string overloads UTF-8 encode text, carry ciphertext as
 * Base64 and pass the work to the byte overloads. Any failure inside a try block is rethrown as a
 * CryptographicException that holds the original as its inner exception.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Utilities
{
	public class RsaCrypter : ICertificateCrypter
	{
		public byte[] encrypt(byte[] pClearData, X509Certificate2 pCert)
		{
			try
			{
				// An explicit cast, so a key of another RSA type throws InvalidCastException,
				// which the catch below wraps.
				RSACryptoServiceProvider RSA = (RSACryptoServiceProvider)pCert.PublicKey.Key;

				if (RSA == null)
					throw new CryptographicException("RSACryptoServiceProvider could not be created");

				// Encrypt the plaintext.
				return RSA.Encrypt(pClearData, false);
			}
			catch (Exception e)
			{
				throw new CryptographicException("Unable to encrypt data.", e);
			}
		}

		public string encrypt(string pClearText, X509Certificate2 pCert)
		{
			try
			{
				byte[] ClearBytes = Encoding.UTF8.GetBytes(pClearText);

				byte[] cipherData = encrypt(ClearBytes, pCert);

				// nulls are easier to idenify by passing an empty string.
				if (cipherData.Length == 0) { return string.Empty; }

				return Convert.ToBase64String(cipherData);
			}
			catch (Exception e)
			{
				throw new CryptographicException("Unable to encrypt data.", e);
			}
		}

		public byte[] decrypt(byte[] pCipherData, X509Certificate2 pCert)
		{
			try
			{
				// Decryption needs the private key, so a certificate holding only the public key
				// fails here, before any cast.
				if (!pCert.HasPrivateKey)
				{
					throw new CryptographicException("Private key not contained within certificate.");
				}

				RSACryptoServiceProvider RSA = (RSACryptoServiceProvider)pCert.PrivateKey;

				if (RSA == null)
					throw new CryptographicException("RSACryptoServiceProvider could not be created");

				return RSA.Decrypt(pCipherData, false);
			}
			catch (Exception e)
			{
				throw new CryptographicException("Unable to encrypt data.", e);
			}
		}

		public string decrypt(string pBase64CipherText, X509Certificate2 pCert)
		{
			// This runs outside any try, so malformed Base64 surfaces as a plain FormatException
			// rather than a CryptographicException.
			byte[] cipherData
			  = Convert.FromBase64String(pBase64CipherText);

			byte[] decryptedData = decrypt(cipherData, pCert);

			// nulls are easier to idenify by passing an empty string.
			if (decryptedData.Length == 0) { return string.Empty; }

			return Encoding.UTF8.GetString(decryptedData);

		}

	}
}
