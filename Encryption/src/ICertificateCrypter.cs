/*
 * Internal contract for certificate-based encryption, reached through Crypter's CertCrypter
 * property, with paired string and byte-array forms.
 */
using System.Security.Cryptography.X509Certificates;

namespace Encryption
{
    internal interface ICertificateCrypter
    {
        string encrypt(string pString, X509Certificate2 pCert);
        string decrypt(string pString, X509Certificate2 pCert);
        
        byte[] encrypt(byte[] clearData, X509Certificate2 pCert);
        byte[] decrypt(byte[] cipherData, X509Certificate2 pCert);
    }
}
