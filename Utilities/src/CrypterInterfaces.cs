using System.Security.Cryptography.X509Certificates;

namespace Utilities
{
    // Written from their implementers: AnotherCrypter, DataProtectionApiCrypter, RsaCrypter here and the
    // OSCredentialCrypter classes of 107/054 (Encryption (006) has the same shapes, its certificate one internal).

    public interface ICrypter
    {
        byte[] Encrypt(byte[] clearData, string Password);
        string Encrypt(string clearText, string Password);
        byte[] Decrypt(byte[] cipherData, string Password);
        string Decrypt(string cipherText, string Password);
    }

    public interface IOSCredentialCrypter
    {
        byte[] decrypt(byte[] pCipherData);
        string decrypt(string pBase64CipherText);
        byte[] encrypt(byte[] pClearData);
        string encrypt(string pClearText);
    }

    public interface ICertificateCrypter
    {
        string encrypt(string pString, X509Certificate2 pCert);
        string decrypt(string pString, X509Certificate2 pCert);
        byte[] encrypt(byte[] clearData, X509Certificate2 pCert);
        byte[] decrypt(byte[] cipherData, X509Certificate2 pCert);
    }
}
