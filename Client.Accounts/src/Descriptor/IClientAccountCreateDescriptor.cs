/*
 * Holds the values for creating a client account: login and identity fields, key, certificate and
 * salt strings, trial and confirmation flags with their expiry stamps, and header and link
 * styling. It is a plain property bag with no logic.
 */
using System;

namespace Client.Accounts.Descriptor
{
    public class IClientAccountCreateDescriptor
    {
        public string Name { get; set; }
        public string ServerUserName { get; set; }
        public string Password { get; set; }
        public string CryptKey { get; set; }
        public string Email { get; set; }
        public string ClientCertificate { get; set; }
        public bool Confirmed { get; set; }
        public bool Trial { get; set; }
        /// <summary>
        /// These stamps are non-nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime PasswordExpiryDstamp { get; set; }
        public DateTime TrialExpiryDStamp { get; set; }
        public DateTime ConfirmationExpiryDStamp { get; set; }
        public string TwoFactorSecret { get; set; }
        public string HeaderImage { get; set; }
        public string HeaderColor { get; set; }
        public string LinkColor { get; set; }
        private global::Accounts.SamlType SamlType { get; set; }
        private global::Accounts.AuthMethod Authmethod { get; set; }
        public string PasswordSalt { get; set; }
    }
}
