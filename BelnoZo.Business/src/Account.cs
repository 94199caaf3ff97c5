using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Utilities;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (AccountFactory, the API tasks, 068): a user account of the controller, kept as a
    /// row of the Account table. The logon state, token, cookies, password and opened certificate live in memory
    /// only; the remembered password is stored encrypted with the OS credential (PwdEnc).
    /// </summary>
    public class Account : global::Utilities.Business
    {
        private CookieContainer _cookies = new CookieContainer();

        public Account(Dictionary<string, string> pData) : base(pData)
        {
        }

        private string get(string pKey) => Data.TryGetValue(pKey, out string v) && !string.IsNullOrEmpty(v) ? v : null;

        private static DateTime fromUnix(string pValue) => UnixTimeStamp.UnixTimeToDateTime(double.TryParse(pValue, out double d) ? d : 0);

        public string Email { get => get("Email"); set => Data["Email"] = value; }
        public string Name { get => get("Name"); set => Data["Name"] = value; }
        public string ServerUserName { get => get("ServerUserName"); set => Data["ServerUserName"] = value; }
        public string PwdSalt { get => get("PwdSalt"); set => Data["PwdSalt"] = value; }
        public string SamlUsername { get => get("SamlUsername"); set => Data["SamlUsername"] = value; }
        public string TwoFactorSecret { get => get("TwoFactorSecret"); set => Data["TwoFactorSecret"] = value; }
        public string HeaderColor { get => get("HeaderColor"); set => Data["HeaderColor"] = value; }
        public string HeaderImage { get => get("HeaderImage"); set => Data["HeaderImage"] = value; }
        public string LinkColor { get => get("LinkColor"); set => Data["LinkColor"] = value; }
        public string OpenSSHKey { get => get("OpenSSHServerPrivateKey"); set => Data["OpenSSHServerPrivateKey"] = value; }
        public string PuTTYKey { get => get("ServerPrivateKey"); set => Data["ServerPrivateKey"] = value; }

        /// <summary>The password hash of accounts from before client certificates (PwdMD5).</summary>
        public string Hash { get => get("PwdMD5"); set => Data["PwdMD5"] = value; }

        /// <summary>The client certificate (PKCS#12, base64) the server issued for this account.</summary>
        public string ClientCertificate { get => get("ClientCertificate"); set => Data["ClientCertificate"] = value; }
        public string SSLTunnelCert { get => ClientCertificate; set => ClientCertificate = value; }

        public global::Accounts.AuthMethod AuthMethod
        {
            get => Enum.TryParse(get("AuthMethod"), true, out global::Accounts.AuthMethod m) ? m : global::Accounts.AuthMethod.Password;
            set => Data["AuthMethod"] = value.ToString();
        }

        public global::Accounts.SamlType SamlType
        {
            get => Enum.TryParse(get("SamlType"), true, out global::Accounts.SamlType t) ? t : global::Accounts.SamlType.Basic;
            set => Data["SamlType"] = value.ToString();
        }

        public bool Confirmed { get => Parser.toBool(get("Confirmed")); set => Data["Confirmed"] = value.ToString(); }

        public DateTime ConfirmationExpiryDate
        {
            get => fromUnix(get("ConfirmationExpiryDStamp"));
            set => Data["ConfirmationExpiryDStamp"] = UnixTimeStamp.DateTimeToUnixTime(value).ToString();
        }

        /// <summary>Trial state and end as the server reports them (GetAccountInfo, trial pipe messages).</summary>
        public bool Trial { get => Parser.toBool(get("Trial")); set => Data["Trial"] = value.ToString(); }

        public DateTime TrialExpiryDate
        {
            get => fromUnix(get("TrialExpiryDstamp"));
            set => Data["TrialExpiryDstamp"] = UnixTimeStamp.DateTimeToUnixTime(value).ToString();
        }

        /// <summary>Whole days until the trial ends, 0 once it has ended.</summary>
        public int TrialDaysLeft => Math.Max(0, (int)Math.Ceiling((TrialExpiryDate - DateTime.Now).TotalDays));

        public long PasswordExpiryDstamp
        {
            get => long.TryParse(get("PasswordExpiryDstamp"), out long l) ? l : 0;
            set => Data["PasswordExpiryDstamp"] = value.ToString();
        }

        public bool AllowRememberPassword
        {
            get => get("AllowRememberPassword") == null || Parser.toBool(get("AllowRememberPassword"));
            set => Data["AllowRememberPassword"] = value.ToString();
        }

        public Version Version
        {
            get => Version.TryParse(get("Version"), out Version v) ? v : null;
            set => Data["Version"] = value?.ToString();
        }

        /// <summary>The remembered password, stored encrypted with the OS credential; null when none is kept.</summary>
        public string StoredPwdEnc
        {
            get => get("PwdEnc") == null ? null : Crypter.decryptWithOSCredential(get("PwdEnc"));
            set => Data["PwdEnc"] = value == null ? null : Crypter.encryptWithOSCredential(value);
        }

        public string Password { get; set; }
        public string Token { get; set; }
        public LogonStatus LogonStatus { get; set; } = LogonStatus.LoggedOff;
        public X509Certificate2 Certificate { get; set; }
        public bool PasswordExpired { get; set; }
        public bool InvalidTwoFactorCode { get; set; }
        public bool MissingTwoFactorSecret { get; set; }

        /// <summary>Cookies of this account's web sessions (SAML logons and API calls).</summary>
        public CookieContainer WebCookieContainer => _cookies;

        public void ResetCookies()
        {
            _cookies = new CookieContainer();
        }

        /// <summary>The key of the client certificate and of GetAccountInfo's CertKey: the salted hash of the password.</summary>
        public static string createSecureHash(string pSalt, string pPassword)
        {
            return Crypter.SecureHash(pPassword ?? "", pSalt);
        }

        /// <summary>As above for an account; pWithoutPassword where the certificate was made without the password
        /// (single sign-on logons that never see it).</summary>
        public static string createSecureHash(Account pAccount, bool pWithoutPassword)
        {
            return createSecureHash(pAccount.PwdSalt, pWithoutPassword ? "" : pAccount.Password);
        }

        // Added: what the presentation (068) reads: the code a two-factor logon is made with (not stored), and the
        // header image of the account's theme as bytes (stored as base64).
        public string TwoFactorCode { get; set; }
        public byte[] HeaderImageData => HeaderImage == null ? null : Convert.FromBase64String(HeaderImage);
    }
}
