/*
 * Checks the crypter used for the OS credential, both through the static Crypter calls and
 * directly, and what it does with empty text and with text that is no cipher.
 */
using System.Security.Cryptography;
using Encryption;
using Encryption.OS.Win;
using Xunit;

namespace BelnoZo.Tests
{
    public class EncryptionOSWinTests
    {
        [Fact]
        public void CredentialsEncryptedForTheUserDecryptBack()
        {
            // Set before the static calls below, which the test expects to run through this
            // crypter.
            Crypter.SetOSCredentialCrypter(new DataProtectionApiCrypter());

            string cipher = Crypter.encryptWithOSCredential("pässwort");

            Assert.NotEqual("pässwort", cipher);
            Assert.Equal("pässwort", Crypter.decryptWithOSCredential(cipher));
        }

        [Fact]
        public void TextThatIsNoCipherIsRefused()
        {
            var crypter = new DataProtectionApiCrypter();

            // Empty text encrypts to empty text instead of a cipher.
            Assert.Equal("", crypter.encrypt(""));
            Assert.Throws<CryptographicException>(() => crypter.decrypt("not base64!"));
            // Forty zero bytes are valid base64, so this text is refused for its content and not
            // for its encoding.
            Assert.Throws<CryptographicException>(() => crypter.decrypt(System.Convert.ToBase64String(new byte[40])));
        }
    }
}
