/*
 * Encrypts with a password using the framework Rijndael class at its default CBC mode and PKCS7
 * padding. A 32-byte key and a 16-byte IV are both derived from the password, with no salt,
 * through the local PasswordDeriveBytes. The derivation is deterministic, so decrypt rebuilds the
 * same key and IV from the password alone and no IV is stored with the data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    internal class RijndaelCrypter : IPasswordCrypter
    {
        private byte[] encrypt(Byte[] clearData, Byte[] Key, Byte[] IV)
        {

            MemoryStream ms = new MemoryStream();

            Rijndael alg = Rijndael.Create();

            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream writes the final padded block, and reading ms before this
            // would lose it. Output is the input rounded up to the next 16 bytes, e.g. 5 bytes
            // become 16 and 16 bytes become 32.
            cs.Close();
            cs.Dispose();
            byte[] encryptedData = ms.ToArray();
            ms.Close();
            ms.Dispose();
            return (encryptedData);
        }

        public byte[] encrypt(Byte[] clearData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);

            return (encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        public string encrypt(string clearText, string Password)
        {
            // Null or empty text is returned unchanged rather than encrypted, and the string
            // decrypt returns it the same way, so the pair still round-trips.
            if (string.IsNullOrEmpty(clearText)) return clearText;

            Byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);

            return (Convert.ToBase64String(encrypt(clearBytes, Password)));
        }

        private byte[] decrypt(Byte[] cipherData, Byte[] Key, Byte[] IV)
        {

            MemoryStream ms = new MemoryStream();

            Rijndael alg = Rijndael.Create();

            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Padding is checked and stripped when the stream closes, so a wrong password usually
            // throws CryptographicException here.
            cs.Close();
            cs.Dispose();
            byte[] clearData = ms.ToArray();
            ms.Close();
            ms.Dispose();
            return (clearData);
        }

        public byte[] decrypt(Byte[] cipherData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);

            return (decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        public string decrypt(string cipherText, string Password)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;

            Byte[] cipherBytes = Convert.FromBase64String(cipherText);

            Byte[] clearBytes = decrypt(cipherBytes, Password);

            return (Encoding.UTF8.GetString(clearBytes));
        }
    }
}
