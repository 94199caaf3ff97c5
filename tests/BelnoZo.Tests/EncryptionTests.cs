/*
 * Tests password-based encryption, including non-ASCII text, and SecureHash, which must be
 * repeatable for one password and salt and must change when either changes.
 */
using System.Security.Cryptography;
using Encryption;
using Xunit;

namespace BelnoZo.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void PasswordEncryptedTextDecryptsBack()
        {
            string cipher = Crypter.encrypt("geheim äöü", "pw");
            Assert.NotEqual("geheim äöü", cipher);
            Assert.Equal("geheim äöü", Crypter.decrypt(cipher, "pw"));
            // A wrong password throws CryptographicException instead of returning garbled text.
            Assert.Throws<CryptographicException>(() => Crypter.decrypt(cipher, "other"));
        }

        [Fact]
        public void SecureHashDependsOnPasswordAndSalt()
        {
            string salt = Crypter.generateSalt();
            Assert.Equal(Crypter.SecureHash("pw", salt), Crypter.SecureHash("pw", salt));
            // Two generateSalt calls must give different salts, or this hash would match.
            Assert.NotEqual(Crypter.SecureHash("pw", salt), Crypter.SecureHash("pw", Crypter.generateSalt()));
            Assert.NotEqual(Crypter.SecureHash("pw", salt), Crypter.SecureHash("pw2", salt));
        }
    }
}
