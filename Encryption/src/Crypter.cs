/*
 * Static entry point that sends every encryption call to one of three back ends. Password calls go
 * to a fixed RijndaelCrypter, certificate calls to a fixed RsaCrypter, and the WithOSCredential
 * calls to whatever IOSCredentialCrypter was last passed to SetOSCredentialCrypter. Each file
 * helper reads the whole input file as text, runs it through the matching string method and writes
 * the result to the output file. The class also offers MD5 hex digests, salt and hash helpers that
 * defer to PBKDF2, and private hex conversion that the hex-decrypt helpers use.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Encryption
{
    public class Crypter
    {
        /// <summary>
        /// Stays null until SetOSCredentialCrypter runs, and every OS-credential method
        /// dereferences it, so calling any of them earlier throws NullReferenceException.
        /// </summary>
        private static IOSCredentialCrypter OSCredCrypter { get; set; }

        private static IPasswordCrypter PwdCrypter { get; } = new RijndaelCrypter();
        private static ICertificateCrypter  CertCrypter { get; } = new RsaCrypter();

        /// <summary>
        /// The property is static, so this replaces the back end for all callers in the process;
        /// passing null returns it to the unset state.
        /// </summary>
        public static void SetOSCredentialCrypter(IOSCredentialCrypter pCrypter)
        {
            OSCredCrypter = pCrypter;
        }

        public static string encrypt(string pString, string pPassword)
        {
            return PwdCrypter.encrypt(pString, pPassword);
        }

        public static byte[] encrypt(byte[] pBytes, string pPassword)
        {
            return PwdCrypter.encrypt(pBytes, pPassword);
        }

        /// <summary>
        /// Hex2Bin converts the text before any decryption starts, so odd-length or non-hex input
        /// throws ArgumentException first.
        /// </summary>
        private static byte[] decryptHexDataToBytes(string pHexData, string pPassword)
        {
            return PwdCrypter.decrypt(Hex2Bin(pHexData), pPassword);
        }

        public static string decrypt(string pString, string pPassword)
        {
            return PwdCrypter.decrypt(pString, pPassword);
        }

        public static byte[] decrypt(byte[] pBytes, string pPassword)
        {
            return PwdCrypter.decrypt(pBytes, pPassword);
        }

        /// <summary>
        /// The whole input is read into memory and encrypted as one string before File.CreateText
        /// runs, so a failed encryption leaves any existing output file untouched; CreateText
        /// overwrites a file that already exists.
        /// </summary>
        public static void encryptFile(string pInputFile, X509Certificate2 pCert, string pOutputFile)
        {
            StreamReader streamReader = File.OpenText(pInputFile);
            string clear = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            // For certificates this is one RSA operation, so the file text must fit in a single
            // RSA block (see RsaCrypter).
            string enc = encrypt(clear, pCert);

            StreamWriter streamWriter = File.CreateText(pOutputFile);
            streamWriter.Write(enc);
            streamWriter.Close();
            streamWriter.Dispose();
        }

        public static string encrypt(string pString, X509Certificate2 pCert)
        {
            return CertCrypter.encrypt(pString, pCert);
        }

        public static byte[] encrypt(byte[] pBytes, X509Certificate2 pCert)
        {
            return CertCrypter.encrypt(pBytes, pCert);
        }

        /// <summary>
        /// The input file must hold exactly the text that the certificate string encrypt produced,
        /// and the output file is created only after decryption succeeds.
        /// </summary>
        public static void decryptFile(string pInputFile, X509Certificate2 pCert, string pOutputFile)
        {
            StreamReader streamReader = File.OpenText(pInputFile);
            string enc = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            string clear = decrypt(enc, pCert);

            StreamWriter streamWriter = File.CreateText(pOutputFile);
            streamWriter.Write(clear);
            streamWriter.Close();
            streamWriter.Dispose();
        }

        private static byte[] decryptHexDataToBytes(string pHexData, X509Certificate2 pCert)
        {
            return CertCrypter.decrypt(Hex2Bin(pHexData), pCert);
        }

        public static string decrypt(string pString, X509Certificate2 pCert)
        {
            return CertCrypter.decrypt(pString, pCert);
        }

        public static byte[] decrypt(byte[] pBytes, X509Certificate2 pCert)
        {
            return CertCrypter.decrypt(pBytes, pCert);
        }

        /// <summary>
        /// Follows the same read, transform, write order as encryptFile, but only works after
        /// SetOSCredentialCrypter has been called.
        /// </summary>
        public static void encryptFileWithOSCredential(string pInputFile, string pOutputFile)
        {
            StreamReader streamReader = File.OpenText(pInputFile);
            string clear = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            string enc = encryptWithOSCredential(clear);

            StreamWriter streamWriter = File.CreateText(pOutputFile);
            streamWriter.Write(enc);
            streamWriter.Close();
            streamWriter.Dispose();
        }

        public static string encryptWithOSCredential(string pString)
        {
            return OSCredCrypter.encrypt(pString);
        }

        public static byte[] encryptWithOSCredential(byte[] pBytes)
        {
            return OSCredCrypter.encrypt(pBytes);
        }

        public static void decryptFileWithOSCredential(string pInputFile, string pOutputFile)
        {
            StreamReader streamReader = File.OpenText(pInputFile);
            string enc = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            string clear = decryptWithOSCredential(enc);

            StreamWriter streamWriter = File.CreateText(pOutputFile);
            streamWriter.Write(clear);
            streamWriter.Close();
            streamWriter.Dispose();
        }

        private static byte[] decryptHexDataToBytesWithOSCredential(string pHexData, string pPassword)
        {
            return OSCredCrypter.decrypt(Hex2Bin(pHexData));
        }

        public static string decryptWithOSCredential(string pString)
        {
            return OSCredCrypter.decrypt(pString);
        }

        public static byte[] decryptWithOSCredential(byte[] pBytes)
        {
            return OSCredCrypter.decrypt(pBytes);
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest as 32 uppercase hex digits through Bin2Hex; a null
        /// argument throws on ToCharArray.
        /// </summary>
        public static string MD5(string pString)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(pString.ToCharArray());
            return Bin2Hex(md5Hasher.ComputeHash(bytes));
        }

        /// <summary>
        /// Unlike MD5 above, this produces lowercase hex and keeps only the first 30 of the 32
        /// digits, so the two results never match for the same input.
        /// </summary>
        public static string ShortMD5(string pString)
        {
            var perform = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pString));
            return string.Join(null, perform.Select(x => x.ToString("x2"))).Substring(0, 30);
        }

        public static string generateSalt()
        {
            PBKDF2 pbkdf2 = new PBKDF2();
            return pbkdf2.GenerateSalt();
        }

        public static string SecureHash(string pPassword, string pSalt)
        {
            return new PBKDF2().Compute(pPassword, pSalt);
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte in array order and pads single digits, e.g.
        /// {0x0A, 0xFF} becomes "0AFF"; an empty array gives an empty string because its upper
        /// bound is -1.
        /// </summary>
        private static string Bin2Hex(byte[] pBytes)
        {
            string output = "";
            for (long i = pBytes.GetLowerBound(0); i <= pBytes.GetUpperBound(0); i++)
            {
                output += pBytes[i].ToString("X").PadLeft(2, '0');
            }

            return output;
        }

        /// <summary>
        /// Reverses Bin2Hex for either letter case: each pair of characters forms one byte as high
        /// digit times 16 plus low digit, e.g. "1f" gives 1 * 16 + 15 = 31.
        /// </summary>
        private static byte[] Hex2Bin(string hexdata)
        {
            if (hexdata == null)
            {
                throw new System.ArgumentNullException("hexdata");
            }
            if (hexdata.Length % 2 != 0)
            {
                throw new System.ArgumentException("hexdata should have even length");
            }

            var retval = new byte[hexdata.Length / 2];
            for (int i = 0; i < hexdata.Length; i += 2)
            {
                retval[i / 2] = (byte)(HexValue(hexdata[i]) * 16 + HexValue(hexdata[i + 1]));
            }

            return retval;
        }

        /// <summary>
        /// Maps one hex character of either case to 0-15 by its offset from '0', 'a' or 'A'; any
        /// other character throws ArgumentException.
        /// </summary>
        private static int HexValue(char c)
        {
            int i = (int)c;
            if ((i >= '0') && (i <= '9'))
                return i - '0';
            if ((i >= 'a') && (i <= 'f'))
                return i - 'a' + 10;
            if ((i >= 'A') && (i <= 'F'))
                return i - 'A' + 10;
            throw new System.ArgumentException("Not a hexadecimal digit.");
        }
    }
}
