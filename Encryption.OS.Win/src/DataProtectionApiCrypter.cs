/*
 * Encrypts and decrypts data with Windows DPAPI, tied to the current user's account. The string
 * overloads turn text into UTF-16 bytes and Base64, and call the byte overloads, which pass the
 * fixed entropy to ProtectedData. Every failure is rethrown as a CryptographicException that wraps
 * the original error.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Encryption;

namespace Encryption.OS.Win
{
    public class DataProtectionApiCrypter : IOSCredentialCrypter
    {
        /// <summary>
        /// Extra entropy that Protect and Unprotect must share, so changing these bytes leaves data
        /// that is already stored unreadable.
        /// </summary>
        private static readonly byte[] c_arrEntropy = UnicodeEncoding.Unicode.GetBytes( "<DPAPI-ENTROPY-PLACEHOLDER>" );

        public byte[] encrypt( byte[] pClearData )
        {
            try
            {
                // CurrentUser scope lets only the same Windows user unprotect the result.
                return ( ProtectedData.Protect( pClearData, c_arrEntropy, DataProtectionScope.CurrentUser ));
            }
            catch( Exception e )
            {
                throw new CryptographicException( "Unable to encrypt data.", e );
            }
        }

        public string encrypt( string pClearText )
        {
            try
            {
                // Null or empty text passes through unencrypted, and decrypt returns such input
                // the same way.
                if( String.IsNullOrEmpty( pClearText ))
                {
                    return ( pClearText );
                }

                byte[] tmp = UnicodeEncoding.Unicode.GetBytes( pClearText );

                return ( Convert.ToBase64String( encrypt( tmp )));
            }
            catch( Exception e )
            {
                throw new CryptographicException( "Unable to encrypt data.", e );
            }
        }

        public byte[] decrypt( byte[] pCipherData )
        {
            try
            {
                return ( ProtectedData.Unprotect( pCipherData, c_arrEntropy, DataProtectionScope.CurrentUser ));
            }
            catch( Exception e )
            {
                throw new CryptographicException( "Unable to encrypt data.", e );
            }
        }

        public string decrypt( string pBase64CipherText )
        {
            try
            {
                if( String.IsNullOrEmpty( pBase64CipherText ))
                {
                    return ( pBase64CipherText );
                }

                // Malformed Base64 throws here and is wrapped by the catch below.
                byte[] data = decrypt( Convert.FromBase64String( pBase64CipherText ) );

                return ( UnicodeEncoding.Unicode.GetString( data ));
            }
            catch( Exception e )
            {
                throw new CryptographicException( "Unable to encrypt data.", e );
            }
        }
    }
}
