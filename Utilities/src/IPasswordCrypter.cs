namespace Utilities
{
    /// <summary>
    /// Password-based encryption for text and byte arrays. Each decrypt overload expects the output
    /// of the matching encrypt overload under the same password; text and byte results are not
    /// interchangeable.
    /// </summary>
    public interface IPasswordCrypter
    {
        /// <summary>
        /// Encrypt user string
        /// </summary>
        /// <param name="pString">string - clear text</param>
        /// <param name="pPassword">string - clear password</param>
        /// <returns>string - encrypted text</returns>
        string encrypt(string pString, string pPassword);

        /// <summary>
        /// Decrypt user string
        /// </summary>
        /// <param name="pString">string - encrypted text</param>
        /// <param name="pPassword">string - clear password</param>
        /// <returns>string - clear text</returns>
        string decrypt(string pString, string pPassword);
        
        /// <summary>
        /// Encrypt a byte array
        /// </summary>
        /// <param name="clearData">byte[] clear text</param>
        /// <param name="Password">string clear text</param>
        /// <returns>byte[] encrypted</returns>
        byte[] encrypt(byte[] clearData, string Password);

        /// <summary>
        /// Decrypt a byte array
        /// </summary>
        /// <param name="cipherData">byte[] encrypted</param>
        /// <param name="Password">string clear text</param>
        /// <returns>byte[] clear text</returns>
        byte[] decrypt(byte[] cipherData, string Password);
    }
}
