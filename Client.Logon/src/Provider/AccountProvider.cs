using System;

namespace Client.Logon.Provider
{
    /// <summary>
    /// Account-related attributes regarding communication with the account server.
    /// </summary>
    public class AccountProvider
    {
        /// <summary>
        /// Internal ID
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Account name
        /// </summary>
        public string Email { get; private set; }

        /// <summary>
        /// Username when logged on
        /// </summary>
        public string ServerUserName { get; private set; }

        /// <summary>
        /// Encrypted password
        /// </summary>
        public string EncryptedPassword { get; private set; }

        /// <summary>
        /// Individual account key
        /// </summary>
        public string CryptKey { get; private set; }

        /// <summary>
        /// Certificate for encrypted communication with account server
        /// </summary>
        public string EncryptedClientCertificate { get; private set; }

        /// <summary>
        /// Authentication token
        /// </summary>
        public string Token { get; internal set; } = string.Empty;

        /// <summary>
        /// The parameter order differs from the assignment order: serverusername comes fourth,
        /// after encryptedPassword, so arguments must be passed positionally with care.
        /// </summary>
        public AccountProvider(Guid id, string email, string encryptedPassword, string serverusername, string cryptKey, string encryptedClientCertificate)
        {
            ID = id;
            Email = email;
            EncryptedPassword = encryptedPassword;
            CryptKey = cryptKey;
            EncryptedClientCertificate = encryptedClientCertificate;
            ServerUserName = serverusername;
        }
    }
}
