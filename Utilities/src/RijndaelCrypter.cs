using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
	public class RijndaelCrypter : IPasswordCrypter
	{
		#region Encryption

		private byte[] encrypt(byte[] clearData, byte[] Key, byte[] IV)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;

			CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(clearData, 0, clearData.Length);
			// Closing the CryptoStream writes the final padded block into ms, so ms is read only
			// after this.
			cs.Close();
			cs.Dispose();

			Byte[] encryptedData = ms.ToArray();
			ms.Close();
			ms.Dispose();

			return encryptedData;
		}


		/// <summary>
		/// The key and IV come only from the password, so decrypt needs just the same password to
		/// reverse this.
		/// </summary>
		public byte[] encrypt(byte[] clearData, String Password)
		{

			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);

			return encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
		}
		
		public String encrypt(string clearText, String Password)
		{
			// Null and empty text are returned unchanged, and decrypt does the same, so they
			// round-trip.
			if (string.IsNullOrEmpty(clearText)) { return clearText; }

			// First we need to turn the input string into a byte array.
			byte[] ClearBytes
			  = Encoding.UTF8.GetBytes(clearText);

			// Now get the key/IV and do the encryption using the
			// function that accepts byte arrays.
			// Using PasswordDeriveBytes object we are first getting
			// 32 bytes for the Key
			// (the default Rijndael key length is 256bit = 32bytes)
			// and then 16 bytes for the IV.
			// IV should always be the block size, which is by default
			// 16 bytes (128 bit) for Rijndael.
			return Convert.ToBase64String(encrypt(ClearBytes, Password));
		}

		#endregion
		#region Decryption

		private byte[] decrypt(byte[] cipherData, byte[] Key, byte[] IV) {

			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;

			CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(cipherData, 0, cipherData.Length);
			cs.Close();
			cs.Dispose();

			Byte[] decryptedData = ms.ToArray();
			ms.Close();
			ms.Dispose();

			return decryptedData;
		}

		public byte[] decrypt(byte[] cipherData, String Password)
		{

			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);
			
			return decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
		}
		
		public string decrypt(string cipherText, String Password)
		{
			if (string.IsNullOrEmpty(cipherText)) { return cipherText; }

			byte[] cipherData
			  = Convert.FromBase64String(cipherText);

			byte[] decryptedData = decrypt(cipherData, Password);

			return Encoding.UTF8.GetString(decryptedData);

		}

		#endregion
	}
}
