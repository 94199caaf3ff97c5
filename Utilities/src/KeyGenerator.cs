/*
 * Produces a random key string from cryptographic random bytes, or a new GUID string if generation
 * throws.
 */
using System;
using System.Security.Cryptography;

namespace Utilities
{
    public class KeyGenerator
    {
        private static Random _rndLength = new Random(System.Diagnostics.Process.GetCurrentProcess().Id);

        public static string getKey()
        {
            try
            {
                byte[] bytPwd = new byte[46];

                // Full-strength cryptographic random number generation (C#)
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                rng.GetNonZeroBytes(bytPwd);

                // 46 bytes Base64-encode to 64 characters ending in "==", since 46 = 15*3 + 1
                // leaves one byte in the last group.
                return Convert.ToBase64String(bytPwd);
            }
            catch (Exception exc)
            {
                return Guid.NewGuid().ToString();
            }
        }
    }
}
