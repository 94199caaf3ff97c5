/*
 * Represents one client account and keeps it in step with the client database. The full
 * constructor first reads the trial, confirmation, SAML and auth flags from the roaming store. It
 * then turns the stored encrypted certificate and password into an X509 certificate and uses that
 * certificate to unwrap CryptKey, creating and saving a new key when none exists. The Confirm,
 * trial, ClearPassword and UpdateAccount methods each open their own unit of work, change the
 * matching database record and commit it. Token is the only logon state and is set from outside
 * through SetToken or ResetToken.
 */
using Accounts;
using Client.Accounts.Descriptor;
using Client.Logon.Provider;
using ClientAPI.Account;
using System.Security.Cryptography.X509Certificates;
using DB.Client;
using DB.Client.Account.UnitOfWork;
using DB.Client.UoW;
using Encryption;
using Logging;
using AuthMethod = Accounts.AuthMethod;
using System;

namespace Client.Accounts
{
    public class ClientAccount : Account, IClientAccount
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ClientAccount));
        protected string passwordSaltl;

        public bool IsTrial { get; protected set; }
        public DateTime? TrialExpDate { get; protected set; }
        public bool IsConfirmed { get; protected set; }
        public DateTime? ConfirmationTrialExpDate { get; protected set; }
        public SamlType SamlType { get; protected set; }
        public AuthMethod AuthMethod { get; protected set; }
        public DateTime? PasswordExpiryDstamp { get; protected set; }

        /// <summary>
        /// An account counts as logged on exactly when Token is non-null and non-empty, so
        /// SetToken("") logs it off just as ResetToken does.
        /// </summary>
        public bool IsLoggedOn {
            get {
                return !string.IsNullOrEmpty(Token);
            }
        }
        public string Token { get; protected set; }
        public string EncryptedPassword { get; protected set; }

        protected X509Certificate2 clientCertificate { get; set; }
        public string CryptKey { get; protected set; } = "";
        public string EncryptedClientCertificate { get; protected set; } = "";

        /// <summary>
        /// This constructor only sets the base identity: it neither reads the database nor prepares
        /// CryptKey, which stays "".
        /// </summary>
        public ClientAccount(Guid id, string pEmail, string pServerUserName) : base(id, pEmail, pServerUserName)
        {
        }

        /// <summary>
        /// The password and client certificate arrive encrypted; after construction CryptKey holds
        /// the decrypted key, or "" when any step below throws.
        /// </summary>
        public ClientAccount(Guid id, string email, string password, string serverUserName, string cryptKey, string encryptedClientCertificate) : base(id, email, serverUserName)
        {
            EncryptedPassword = password;
            CryptKey = cryptKey;
            EncryptedClientCertificate = encryptedClientCertificate;
            // Runs before the key setup, so the trial and confirmation flags are loaded even when
            // the certificate step later fails.
            LoadFromDB();
            try
            {
                // Without a stored password the certificate cannot be opened, so CryptKey keeps
                // the value that was passed in, undecrypted.
                if (string.IsNullOrEmpty(EncryptedPassword))
                {
                    return;
                }
                // Thrown on purpose so that the catch below clears CryptKey and logs the failure.
                if (string.IsNullOrEmpty(encryptedClientCertificate))
                {
                    throw new System.Security.Cryptography.CryptographicException("Account doesn't have an open certificate (invalid password?)!");
                }
                // The certificate string is decrypted with decryptWithOSCredential and then
                // Base64-decoded into PKCS bytes; the certificate password is the ShortMD5 of the
                // decrypted account password.
                byte[] certbytes = Convert.FromBase64String(Crypter.decryptWithOSCredential(encryptedClientCertificate));
                string key = Crypter.ShortMD5(Crypter.decryptWithOSCredential(EncryptedPassword));
                clientCertificate = new X509Certificate2(certbytes, key);
                // First use with no key: a fresh key is generated, encrypted with the certificate
                // and written to the roaming record, if one exists, so later constructions find
                // it.
                if (string.IsNullOrEmpty(CryptKey))
                {
                    CryptKey = Crypter.encrypt(KeyGenerator.getKey(), clientCertificate);
                    using (ClientRoamingAccountUnitOfWork uow = new ClientRoamingAccountUnitOfWork())
                    {
                        var dBAccount = uow.Accounts.Get(id.ToString());
                        if (dBAccount != null)
                        {
                            dBAccount.CryptKey = CryptKey;
                            uow.Complete();
                        }
                    }
                }
                // Both paths meet here, so a newly generated key is also decrypted right away and
                // CryptKey always ends in the same form.
                CryptKey = Crypter.decrypt(CryptKey, clientCertificate);
            }
            catch (Exception ex)
            {
                // Any failure (bad Base64, wrong password, missing certificate) leaves an empty
                // key instead of a partial one.
                CryptKey = "";
                log.Error($"Failed to get crypt key for account {ex}");
            }
        }

        /// <summary>
        /// Errors are only logged. A missing record throws at the first property read and leaves
        /// every field at its default. An unknown SamlType name throws after the trial and
        /// confirmation fields have been set, leaving SamlType, AuthMethod and PasswordExpiryDstamp
        /// at their defaults.
        /// </summary>
        private void LoadFromDB()
        {
            try
            {
                using (var uow = new ClientRoamingUnitOfWork())
                {
                    var roAcc = uow.Accounts.Get(ID.ToString());
                    IsTrial = roAcc.Trial;
                    IsConfirmed = roAcc.Confirmed;
                    TrialExpDate = roAcc.TrialExpiryDate;
                    ConfirmationTrialExpDate = roAcc.ConfirmationExpiryDStamp;
                    // Enum.Parse needs the stored string to match an enum member name exactly
                    // (case-sensitive); numeric strings are accepted too.
                    SamlType = (SamlType)Enum.Parse(typeof(SamlType), roAcc.SamlType);
                    AuthMethod = (AuthMethod)Enum.Parse(typeof(AuthMethod), roAcc.AuthMethod);
                    PasswordExpiryDstamp = roAcc.PasswordExpiryDstamp;
                }
            }
            catch (Exception ex)
            {
                log.Error("Faild to create or update acciunt " + Email + " - " + ServerUserName, ex);
            }
        }

        /// <summary>
        /// Returns true even when no record exists; false only when the database call throws. The
        /// in-memory IsConfirmed is not changed here.
        /// </summary>
        public bool Confirm()
        {
            using (var uow = new ClientRoamingAccountUnitOfWork())
            {
                try
                {
                    var dBAccount = uow.Accounts.Get(ID.ToString());
                    if (dBAccount != null)
                    {
                        dBAccount.Confirmed = true;
                        uow.Complete();
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Only the database record is updated; IsTrial and TrialExpDate in memory change only
        /// through LoadFromDB or UpdateAccount. A missing record still yields true.
        /// </summary>
        public bool StartTrial(DateTime expiryDate)
        {
            using (var uow = new ClientRoamingAccountUnitOfWork())
            {
                try
                {
                    var dBAccount = uow.Accounts.Get(ID.ToString());
                    if (dBAccount != null)
                    {
                        dBAccount.Trial = true;
                        dBAccount.TrialExpiryDate = expiryDate;
                        uow.Complete();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error($"Update start trial failed for account {ID} - {Email}", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Like StartTrial, this changes only the stored flag and returns true unless an exception
        /// occurs.
        /// </summary>
        public bool EndTrial()
        {
            using (var uow = new ClientRoamingAccountUnitOfWork())
            {
                try
                {
                    var dBAccount = uow.Accounts.Get(ID.ToString());
                    if (dBAccount != null)
                    {
                        dBAccount.Trial = false;
                        uow.Complete();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error($"Update end trial failed {ID} - {Email}", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Works in two separate commits: the local store blanks PwdEnc, then the roaming store
        /// takes the new certificate. If the first step fails, the method returns before the
        /// second. If the second fails, the blanked password stays committed.
        /// </summary>
        public bool ClearPassword(string certificate)
        {
            using (var uow = new ClientLocalAccountUnitOfWork())
            {
                try
                {
                    var dBAccount = uow.Accounts.Get(ID.ToString());
                    if (dBAccount != null)
                    {
                        dBAccount.PwdEnc = "";
                        uow.Complete();
                    }
                }
                catch (Exception ex)
                {
                    log.Error($"Update encrypted password failed {ID} - {Email} in clear password", ex);
                    return false;
                }
            }

            using (var uow = new ClientRoamingAccountUnitOfWork())
            {
                try
                {
                    var dBAccount = uow.Accounts.Get(ID.ToString());
                    if (dBAccount != null)
                    {
                        dBAccount.ClientCertificate = certificate;
                        uow.Complete();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error($"Update client certificate failed {ID} - {Email} in clear password", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Virtual so derived accounts can do more on logoff; here it just drops the token and
        /// always returns true.
        /// </summary>
        public virtual bool ResetToken()
        {
            Token = null;
            return true;
        }

        public void SetToken(string pToken)
        {
            Token = pToken;
        }

        /// <summary>
        /// Packs the current fields for the logon provider; CryptKey goes out in whatever form the
        /// constructor left it, including "".
        /// </summary>
        public AccountProvider ToProvider()
        {
            return new AccountProvider(
                ID,
                Email,
                EncryptedPassword,
                ServerUserName,
                CryptKey,
                EncryptedClientCertificate);
        }

        public static IClientAccount Create(Guid id, IClientAccountCreateDescriptor desc)
        {
            throw new NotImplementedException("Account creat not yet tested in service");
        }

        /// <summary>
        /// Each chained assignment writes the same value to the database entity and to the
        /// in-memory property, so both agree after a successful commit. Returns false on any
        /// exception.
        /// </summary>
        public bool UpdateAccount(AccountInfo accountInfo)
        {
            try
            {
                using (var uow = new ClientRoamingUnitOfWork())
                {
                    var dbAccount = uow.Accounts.Get(ID.ToString());
                    if (dbAccount != null)
                    {
                        dbAccount.Trial = IsTrial = accountInfo.IsTrial;
                        // A missing trial expiry becomes DateTime.MinValue in both places, so
                        // TrialExpDate is non-null after this call.
                        dbAccount.TrialExpiryDate = TrialExpDate = accountInfo.TrialExpiryDstamp ?? DateTime.MinValue;
                        dbAccount.Confirmed = IsConfirmed = accountInfo.Confirmed;
                        dbAccount.ConfirmationExpiryDStamp = ConfirmationTrialExpDate = accountInfo.ConfirmationExpiryDstamp;
                        // First and last names are joined with one space; for example "Ann" and
                        // "Lee" give "Ann Lee".
                        dbAccount.Name = accountInfo.FirstName + " " + accountInfo.LastName;
                        dbAccount.Email = Email = accountInfo.Email;
                        dbAccount.TwoFactorSecret = accountInfo.TwoFactorSecret;
                        dbAccount.PasswordExpiryDstamp = PasswordExpiryDstamp = accountInfo.PasswordExpiryDstamp;
                        // The certificate is considered only when both the certificate and its
                        // hash are present in the response.
                        if (!string.IsNullOrEmpty(accountInfo.SSLTunnelCert)
                            && !string.IsNullOrEmpty(accountInfo.SSLTunnelCertHash))
                        {
                            string storedcert = "";
                            // A stored certificate that cannot be decrypted is treated as "", so
                            // it never matches and the hash below replaces it.
                            try
                            {
                                storedcert = Crypter.decryptWithOSCredential(EncryptedClientCertificate);
                            }
                            catch (Exception)
                            {

                            }
                            // Non-SAML accounts compare the hash with the decrypted stored value
                            // and store the hash only when they differ.
                            if (AuthMethod != AuthMethod.SAML2)
                            {
                                if (!accountInfo.SSLTunnelCertHash.Equals(storedcert))
                                {
                                    log.Info("Certificate from GetAccountInfo Api Call Response was different ==> updating certificate.");
                                    dbAccount.ClientCertificate = accountInfo.SSLTunnelCertHash;
                                }
                            }
                            else
                            {
                                // SAML2 accounts store the full SSLTunnelCert each time, with no
                                // comparison.
                                log.Info("Saml Certificate from GetAccountInfo Api Call Response was different ==> updating certificate.");
                                dbAccount.ClientCertificate = accountInfo.SSLTunnelCert;
                            }
                        }
                        uow.Complete();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Failed to get account info for account :" + Email, ex);
                return false;
            }
        }
    }
}
