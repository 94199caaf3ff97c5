/*
 * Multi-account logon view contract: most members are keyed by an email string, so the caller
 * adjusts one account row at a time after SetAccounts loads the whole email-to-state map. The view
 * reports logon, logoff, forgot-password and add-account actions as events.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for Logon form
    /// </summary>
    public interface ILogon :IForm
    {
        /// <summary>
        /// logonClicked carries three strings and a bool; the contract doesn't name them, so the
        /// raising view fixes their order.
        /// </summary>
        event genericEventHandler<string, string, string, bool> logonClicked;
        event genericEventHandler<string> logoffClicked;
        event genericEventHandler<string> forgotPasswordClicked;
        event genericEventHandler addAccountClicked;
        void SetHideAddAccount(bool pValue);
        void SetUseComputerCredentials(bool pValue);
        void SetUseTwoFactorAuth(string pEmail, bool pValue);
        void SetAccounts(Dictionary<string, GUILogonState> lstEmails);
        void AddAccount(string pEmail, GUILogonState pLogonState);
        void RemoveAccount(string pEmail);
        /// <summary>
        /// Despite the name pSecurePassword, the parameter is a plain string.
        /// </summary>
        void SetPassword(string pEmail, string pSecurePassword);
        void SetLogonStatus(string pEmail, GUILogonState pState);
        void SetRememberPassword(string pEmail, bool pRemember);
        void AllowRememberPassword(string pEmail, bool pRemember);
        void SetUsername(string pEmail, string pUsername);
        void SetSamlFormAuth(string pEmail, bool useFormAuth);
        void UseUsername(string pEmail, bool pShowUsername);
        string GetUsername(string pEmail);
        void AllowForgotPassword(string pEmail, bool pAllow);
        void ClearTwoFactorAuthCode(string email);

    }
}
