/*
 * Read-only record of a stored account that pairs its ID with email, password, server user name,
 * key and certificate, all set once by the constructor.
 */
using System;

namespace Client.Accounts
{
    public class LocalAccount
    {
        public Guid ID { get; private set; }
        public string Email { get; private set; }
        public string ServerUserName { get; private set; }
        public string Password { get; private set; }
        public string CryptKey { get; private set; }
        public string EncryptedClientCertificate { get; private set; }
        /// <summary>
        /// The argument order is email, password, serverusername, which differs from the property
        /// order, so positional callers must follow it.
        /// </summary>
        public LocalAccount(Guid id, string email, string password, string serverusername, string cryptKey, string encryptedClientCertificate)
        {
            ID = id;
            Email = email;
            Password = password;
            CryptKey = cryptKey;
            ServerUserName = serverusername;
            EncryptedClientCertificate = encryptedClientCertificate;
        }

    }
}
