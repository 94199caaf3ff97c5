using System;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    /// <summary>
    /// Written from its callers (Crypter.generateSalt/SecureHash): a random salt as text, and a
    /// PBKDF2 (HMAC-SHA1) hash of a password with that salt text, both Base64.
    /// </summary>
    public class PBKDF2
    {
        private const int Iterations = 10000;

        public string GenerateSalt()
        {
            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        public string Compute(string password, string salt)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), Iterations))
            {
                return Convert.ToBase64String(kdf.GetBytes(32));
            }
        }
    }
}
