/*
 * Provides symmetric encryption, hashing and hex conversion helpers. AnotherCrypter encrypts with
 * Rijndael, taking both the key and the IV from one PasswordDeriveBytes stream built from the
 * password. Its string overloads take text in as UTF-8 and give cipher text out as Base64. Crypter
 * is a static facade: three strategy objects, created once at type initialization, serve the
 * password, certificate and OS-credential regions. Each region adds file helpers that read a whole
 * file as text, transform it and write the result to another file. Hashing offers MD5 hex digests
 * and a PBKDF2-based salted hash whose length depends on the platform, and
 * DataProtectionApiCrypter only forwards to the implementation its factory base supplies.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Security.Cryptography;
using DaldeNor;
using Encryption;

namespace Utilities
{
    /// <summary>
    /// Each string or byte Decrypt inverts the matching Encrypt only when it gets the same
    /// password, because the salt is null and nothing random enters the key or IV.
    /// </summary>
    public class AnotherCrypter : ICrypter
    {
        /// <summary>
        /// Rijndael.Create defaults to CBC mode, PKCS7 padding and a 128-bit block, so a 16-byte IV
        /// fits the block and a 32-byte key selects a 256-bit key. Output rounds up to the next
        /// multiple of 16: 5 clear bytes give 16, and 16 give 32.
        /// </summary>
        byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream flushes the final padded block into the MemoryStream;
            // reading ms before this would miss the last block.
            cs.Close();
            cs.Dispose();
            // MemoryStream.ToArray still works after the CryptoStream has closed the underlying
            // stream, so copying after the close is valid.
            byte[] encryptedData = ms.ToArray();
            ms.Close();
            ms.Dispose();

            return encryptedData;
        }

        public byte[] Encrypt(byte[] clearData, string Password)
        {
            // Key and IV come from one derivation stream in a fixed order: GetBytes(32) takes the
            // first 32 bytes and GetBytes(16) the next 16, so Decrypt must request them in the
            // same order. With the Utilities subclass, the 20-byte blocks are used as 20+12 for
            // the key and 8+8 for the IV.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);

            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public string Encrypt(string clearText, string Password)
        {
            // Null and empty text are returned unchanged rather than encrypted, and Decrypt does
            // the same, so an empty value round-trips as empty.
            if (string.IsNullOrEmpty(clearText))
                return clearText;

            byte[] clearData = Encoding.UTF8.GetBytes(clearText);

            // Base64 turns the cipher bytes into text that fits in a string; Decrypt reverses this
            // with Convert.FromBase64String.
            return Convert.ToBase64String(Encrypt(clearData, Password));
        }

        /// <summary>
        /// Mirrors the private Encrypt but uses a decryptor. A wrong key or damaged data normally
        /// surfaces as a CryptographicException when the stream is closed and the padding is
        /// checked.
        /// </summary>
        byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            cs.Dispose();
            byte[] decryptedData = ms.ToArray();
            ms.Close();
            ms.Dispose();

            return decryptedData;
        }

        public byte[] Decrypt(byte[] cipherData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);

            // Key must be requested before IV, exactly as in Encrypt; swapping the two calls would
            // derive a different pair.
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public string Decrypt(string cipherText, string Password)
        {
            if (string.IsNullOrEmpty(cipherText))
                return cipherText;

            // Input that is not valid Base64 throws FormatException before any decryption starts.
            byte[] cipherData = Convert.FromBase64String(cipherText);
            byte[] decryptedData = Decrypt(cipherData, Password);

            return System.Text.Encoding.UTF8.GetString(decryptedData);
        }
        
    }

    /// <summary>
    /// Holds no instance state: every member is static, and the public encrypt/decrypt overloads
    /// pass their arguments straight to the strategy field for their scheme.
    /// </summary>
    public class Crypter
    {
        static IPasswordCrypter getPwdCrypter()
        {
            return new RijndaelCrypter();
        }

        static IOSCredentialCrypter getOSCredentialCrypter()
        {
            return new DataProtectionApiCrypter();
        }

        static ICertificateCrypter getCertCrypter()
        {
            return new RsaCrypter();
        }

        /// <summary>
        /// These run once, in textual order, when the type is first used; the single instances are
        /// then shared by every caller and thread.
        /// </summary>
        static IPasswordCrypter _objPwdCrypter = getPwdCrypter();
        static ICertificateCrypter _objCertCrypter = getCertCrypter();
        static IOSCredentialCrypter _objOSCredCrypter = getOSCredentialCrypter();

        //
        //
        // -------- password based encrypt/decrypt -----------------------------

        #region PASSWORD BASED ENCRYPTION/DECRYPTION

        public static void encryptFile(String pInputFile, String pPassword, String pOutputFile)
        {
            // File.OpenText decodes the whole input as UTF-8 text, and the string overload's
            // result is what gets written; every file helper below follows this same sequence.
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strEncrypted = encrypt(strInput, pPassword);

            // File.CreateText creates or overwrites the output. The reader is closed by now, so
            // passing the input path here replaces the source after it has been read.
            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strEncrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        public static string encrypt(String pString, String pPassword)
        {
            return _objPwdCrypter.encrypt(pString, pPassword);
        }

        public static byte[] encrypt(byte[] pBytes, String pPassword)
        {
            return _objPwdCrypter.encrypt(pBytes, pPassword);
        }

        public static void decryptFile(String pInputFile, String pPassword, String pOutputFile)
        {
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strDecrypted = decrypt(strInput, pPassword);

            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strDecrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        /// <summary>
        /// Hex2Bin throws on null, odd length or a non-hex character before the password crypter is
        /// reached.
        /// </summary>
        static byte[] decryptHexDataToBytes(String pHexData, String pPassword)
        {
            return _objPwdCrypter.decrypt(Hex2Bin(pHexData), pPassword);
        }

        public static string decrypt(String pString, String pPassword)
        {
            return _objPwdCrypter.decrypt(pString, pPassword);
        }

        public static byte[] decrypt(byte[] pBytes, String pPassword)
        {
            return _objPwdCrypter.decrypt(pBytes, pPassword);
        }

        #endregion

        //
        //
        // -------- certificate based encrypt/decrypt -----------------------------

        #region CERT BASED ENCRYPTION/DECRYPTION

        public static void encryptFile(String pInputFile, X509Certificate2 pCert, String pOutputFile)
        {
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strEncrypted = encrypt(strInput, pCert);

            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strEncrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        public static string encrypt(String pString, X509Certificate2 pCert)
        {
            return _objCertCrypter.encrypt(pString, pCert);
        }

        public static byte[] encrypt(byte[] pBytes, X509Certificate2 pCert)
        {
            return _objCertCrypter.encrypt(pBytes, pCert);
        }

        public static void decryptFile(String pInputFile, X509Certificate2 pCert, String pOutputFile)
        {
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strDecrypted = decrypt(strInput, pCert);

            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strDecrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        static byte[] decryptHexDataToBytes(String pHexData, X509Certificate2 pCert)
        {
            return _objCertCrypter.decrypt(Hex2Bin(pHexData), pCert);
        }

        public static string decrypt(String pString, X509Certificate2 pCert)
        {
            return _objCertCrypter.decrypt(pString, pCert);
        }

        public static byte[] decrypt(byte[] pBytes, X509Certificate2 pCert)
        {
            return _objCertCrypter.decrypt(pBytes, pCert);        
        }

        #endregion

        #region OS CREDENTIAL BASED ENCRYPTION/DECRYPTION

        public static void encryptFileWithOSCredential(String pInputFile, String pOutputFile)
        {
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strEncrypted = encryptWithOSCredential(strInput);

            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strEncrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        public static string encryptWithOSCredential(String pString)
        {
            return _objOSCredCrypter.encrypt(pString);
        }

        public static byte[] encryptWithOSCredential(byte[] pBytes)
        {
            return _objOSCredCrypter.encrypt(pBytes);
        }

        public static void decryptFileWithOSCredential(String pInputFile, String pOutputFile)
        {
            StreamReader objReader = File.OpenText(pInputFile);
            string strInput = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();

            string strDecrypted = decryptWithOSCredential(strInput);

            StreamWriter objWriter = File.CreateText(pOutputFile);
            objWriter.Write(strDecrypted);
            objWriter.Close();
            objWriter.Dispose();
        }

        static byte[] decryptHexDataToBytesWithOSCredential(String pHexData,  String pPassword)
        {
            // Converts the hex input with Hex2Bin and hands the bytes to the OS-credential
            // crypter.
            return _objOSCredCrypter.decrypt(Hex2Bin(pHexData));
        }

        public static string decryptWithOSCredential(String pString)
        {
            return _objOSCredCrypter.decrypt(pString);
        }

        public static byte[] decryptWithOSCredential(byte[] pBytes)
        {
            return _objOSCredCrypter.decrypt(pBytes);
        }

        #endregion

        //
        //
        // -------- hash ---------------------------------------------------------

        #region HASH

        public static string MD5(String pString)
        {
            MD5CryptoServiceProvider objHash = new MD5CryptoServiceProvider();
            // ASCII encoding maps each non-ASCII character to '?', so strings that differ only in
            // such characters hash alike, and a null string throws on ToCharArray. Bin2Hex renders
            // the 16-byte digest as 32 uppercase hex characters.
            byte[] bytDigest = objHash.ComputeHash(ASCIIEncoding.ASCII.GetBytes(pString.ToCharArray()));
            return Bin2Hex(bytDigest);
        }

        public static string ShortMD5(String pString)
        {
            System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create();

            byte[] hashed = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(pString));
            // Unlike MD5 above, this hashes UTF-8 bytes and emits lowercase hex; the 32-character
            // digest is then cut to its first 30 characters.
            return String.Join(null, hashed.Select(x => x.ToString("x2"))).Substring(0, 30);
        }

        #endregion

        //
        //
        // -------- secure hash ------------------------------------------------

        #region SECURE HASH

        public static string generateSalt()
        {
            // Generate a salt to be used in SecureHash
            PBKDF2 objPbkdf2 = new PBKDF2();
            return objPbkdf2.GenerateSalt();
        }

        public static String SecureHash(String pPassword, String pSalt)
        {
            PBKDF2 objPbkdf2 = new PBKDF2();
            String result = objPbkdf2.Compute(pPassword, pSalt);
            // The result is cut only when both checks report Mac; every other combination returns
            // the full Compute output, so hashes stored on different platforms may differ in
            // length.
            if (CurrentEnvironment.Platform == OSPlatform.Mac && CurrentEnvironment.CurrentOperatingSystem == DaldeNor.OperatingSystem.Mac) // This is needed as Mac uses cocoa (NSString) to calculate key and returns only first 30 chars compared to C#
            {
                 result = result.Substring(0, 30);
            }
            return result;

        }
        #endregion

        //
        //
        // -------- bin/hex conversion -----------------------------------------

        #region BIN/HEX CONVERSION

        static String Bin2Hex(byte[] pBytes)
        {
            // Builds uppercase hex, two characters per byte: {0x0A, 0xFF} becomes "0AFF" because
            // ToString("X") gives "A" and PadLeft adds the zero. An empty array yields an empty
            // string.
            string strDigest = "";

            for (long i = pBytes.GetLowerBound(0); i <= pBytes.GetUpperBound(0); i++)
            {
                strDigest += pBytes[i].ToString("X").PadLeft(2, '0');
            }

            return strDigest;
        }

        static byte[] Hex2Bin(string hexdata)
        {
            if (hexdata == null)
                throw new System.ArgumentNullException("hexdata");

            // Two characters make one byte, so odd lengths are rejected before allocation.
            if (hexdata.Length % 2 != 0)
                throw new System.ArgumentException("hexdata should have even length");

            byte[] bytesRet = new byte[hexdata.Length / 2];

            for (int i = 0; i < hexdata.Length; i += 2)
                bytesRet[i / 2] = (byte)(HexValue(hexdata[i]) * 16 + HexValue(hexdata[i + 1]));

            return bytesRet;
        }

        static int HexValue(char c)
        {
            int i = (int)c;

            // Character codes 48-57, 97-102 and 65-70 are '0'-'9', 'a'-'f' and 'A'-'F', so both
            // letter cases are accepted; anything else throws.
            if (i >= 48 && i <= 57)
                return i - 48;
            if (i >= 97 && i <= 102)
                return i - 97 + 10;
            if (i >= 65 && i <= 70)
                return i - 65 + 10;

            throw new ArgumentException("Not a hexadecimal digit.");
        }

        #endregion
        
    }

    /// <summary>
    /// Each member forwards unchanged to ConcreteFactory, the IOSCredentialCrypter provided by
    /// UtilitiesAbstractFactory, and Crypter's OS-credential region calls this class.
    /// </summary>
    public class DataProtectionApiCrypter : UtilitiesAbstractFactory<IOSCredentialCrypter>, IOSCredentialCrypter
    {
        public string decrypt(string pString)
        {
            return ConcreteFactory.decrypt(pString);
        }

        public byte[] decrypt(byte[] cipherData)
        {
            return ConcreteFactory.decrypt(cipherData);
        }

        public string encrypt(string pString)
        {
            return ConcreteFactory.encrypt(pString);
        }

        public byte[] encrypt(byte[] clearData)
        {
            return ConcreteFactory.encrypt(clearData);
        }
    }
}
