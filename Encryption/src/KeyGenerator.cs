/*
 * Returns a key string made from 46 non-zero cryptographic random bytes in base64, which is 64
 * characters ending in "==", or a 36-character Guid string if the generator throws.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace Encryption
{
    public class KeyGenerator
    {
        private static Random _rndLength = new Random(Process.GetCurrentProcess().Id);

        public static string getKey()
        {
            try
            {
                byte[] bytes = new byte[46];
                new RNGCryptoServiceProvider().GetNonZeroBytes(bytes);

                return Convert.ToBase64String(bytes);
            }
            catch(Exception)
            {
                return Guid.NewGuid().ToString();
            }
        }
    }
}
