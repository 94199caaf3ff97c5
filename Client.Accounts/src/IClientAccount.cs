/*
 * Extends IAccount with client-side state: trial and confirmation status with expiry dates, SAML
 * and authentication settings, logon state and token, and the encrypted password, key and
 * certificate, plus operations that change that state.
 */
using System;
using Accounts;
using ClientAPI.Account;

namespace Client.Accounts
{
    public interface IClientAccount : IAccount
    {
        bool IsTrial { get; }

        /// <summary>
        /// The expiry dates are nullable, so an account can report no date at all.
        /// </summary>
        DateTime? TrialExpDate { get; }

        bool IsConfirmed { get; }

        DateTime? ConfirmationTrialExpDate { get; }

        SamlType SamlType { get; }
        AuthMethod AuthMethod { get; }

        DateTime? PasswordExpiryDstamp { get; }

        bool IsLoggedOn { get; }

        string Token { get; }

        string EncryptedPassword { get; }

        string CryptKey { get; }

        string EncryptedClientCertificate { get; }

        bool ClearPassword(string certificate);

        bool Confirm();

        bool EndTrial();

        bool StartTrial(DateTime expiryDate);

        /// <summary>
        /// Converts this account into the logon provider's AccountProvider form.
        /// </summary>
        Logon.Provider.AccountProvider ToProvider();

        bool UpdateAccount(AccountInfo accountInfo);

        void SetToken(string pToken);

        bool ResetToken();
    }
}
