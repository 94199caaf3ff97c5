/*
 * Holds the account details a GetAccountInfo reply returns; the setters are internal, so code
 * outside this assembly can read these values but not change them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Account
{
    [ExcludeFromCodeCoverage]
    public struct AccountInfo
    {
        /// <summary>
        /// A default-constructed AccountInfo has IsValid false and every string null.
        /// </summary>
        public bool IsValid { get; internal set; }
        public bool IsTrial { get; internal set; }
        public bool Confirmed { get; internal set; }
        /// <summary>
        /// The expiry stamps are nullable, so a missing deadline is null rather than a placeholder
        /// date.
        /// </summary>
        public DateTime? TrialExpiryDstamp { get; internal set; }
        public DateTime? ConfirmationExpiryDstamp { get; internal set; }
        public string Username { get; internal set; }
        public string SSLTunnelCert { get; internal set; }
        public string SSLTunnelCertHash { get; internal set; }
        public string FirstName { get; internal set; }
        public string LastName { get; internal set; }
        public string Email { get; internal set; }
        public string TwoFactorSecret { get; internal set; }
        public string Language { get; internal set; }
        public string BrandingID { get; internal set; }
        public DateTime? PasswordExpiryDstamp { get; internal set; }
    }
}
