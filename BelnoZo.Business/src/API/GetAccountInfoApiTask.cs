/*
 * Fetches account details for a token and folds them into the local account store, creating the
 * account when none is known. A blank token with a known account triggers a logon before sending,
 * and a "not logged in" reply triggers a logon and a resend; both paths run a LogonApiTask and
 * continue from its OnApiMsgHandled callback. The response handler resolves the account, refreshes
 * its certificate, two-factor secret, confirmation and trial state, then saves it through
 * AccountFactory. The password, auth method, salt and SAML type kept from the constructor are used
 * only when an account has to be created.
 */
using System;

using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    using Accounts = global::Accounts; // Added: the Accounts namespace (002), not BelnoZo.Business.Accounts
    public class GetAccountInfoApiTask : BaseCtrllerApiTask<GetAccountInfoApiResponse>
    {
        private System.Guid _gidRequestId = System.Guid.Empty;

        private string _password;
        private Accounts.AuthMethod _authmethod;
        private string _certKey;
        private string _salt;
        private Accounts.SamlType _samlType;


        /// <summary>
        /// The samlType parameter is stored in _samlType and used when a new SAML account is
        /// created.
        /// </summary>
        public GetAccountInfoApiTask(string pToken, string pPassword, Accounts.AuthMethod authmethod, bool pExtendedInfo, string pCertKey = null, string salt = null, Accounts.SamlType samlType = Accounts.SamlType.None)
        {
            Password = pPassword;
            _authmethod = authmethod;
            _certKey = pCertKey;
            _salt = salt;
            _samlType = samlType;

            StringArguments["Task"] = "GetAccountInfo";
            StringArguments["Token"] = pToken;
            
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();

            // The certificate key is added only when it has visible text; null, empty or
            // whitespace-only keys leave the argument out entirely.
            if (!string.IsNullOrWhiteSpace(pCertKey))
            {
                StringArguments["CertKey"] = pCertKey;
            }

            StringArguments["ExtendedInfo"] = pExtendedInfo.ToString();
        }

        /// <summary>
        /// Setting the account before sendAsync is what enables both the logon-before-send path and
        /// the retry after a not-logged-in reply.
        /// </summary>
        public Account Account
        {
            get { return _objAccount; }
            set { _objAccount = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        
        /// <summary>
        /// Sends directly unless the Token argument exists but is blank and an account is set. In
        /// that case a logon runs first, and its callback copies the fresh token only on success
        /// but calls base.sendAsync either way, so the request still goes out after a failed logon.
        /// </summary>
        public override void sendAsync()
        {
            if (StringArguments.ContainsKey("Token") && string.IsNullOrWhiteSpace(StringArguments["Token"]) && _objAccount != null)
            {
                LogonApiTask logonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(_objAccount);
                logonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        StringArguments["Token"] = _objAccount.Token;
                    }
                    // Calls base.sendAsync rather than this override, so the token check does not
                    // run a second time.
                    base.sendAsync();
                });
                // SAML accounts on a machine outside an Active Directory domain log on with the
                // SAML user name and password passed explicitly; every other case uses the
                // parameterless send.
                if(_objAccount.AuthMethod == Accounts.AuthMethod.SAML && !DaldeNor.CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                {
                    logonApiTask.sendAsync(_objAccount.SamlUsername, _objAccount.Password);
                }
                else
                {
                    logonApiTask.sendAsync();
                }
            }
            else
            {
                base.sendAsync();
            }
        }

        /// <summary>
        /// On success the account is resolved in three steps: the one already set, else a stored
        /// account matching the server user name in the response, else a new one built from the
        /// response XML.
        /// </summary>
        public override void runHandler(GetAccountInfoApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                if (_objAccount == null)
                {
                    //fetch existing account
                    _objAccount = AccountFactory.getInstance().getByServerUserName(pResponse.Username);
                }
                if (_objAccount == null)
                {
                    // Only SAML creation passes the salt and SAML type from the constructor; other
                    // methods pass no salt and SamlType.None.
                    if(_authmethod == Accounts.AuthMethod.SAML)
                    {
                        _objAccount = AccountFactory.getInstance().createFromApiXml(pResponse.ResponseXml, Password, _salt, Accounts.AuthMethod.SAML, _samlType);
                    }
                    else 
                    {
                        _objAccount = AccountFactory.getInstance().createFromApiXml(pResponse.ResponseXml, Password, null, _authmethod, Accounts.SamlType.None);
                    }
                    
                }
                //update account
                if (_objAccount != null)
                {
                    // The certificate is changed only when the response carries both the
                    // certificate and its hash.
                    if (!string.IsNullOrEmpty(pResponse.SSLTunnelCert) && !string.IsNullOrEmpty(pResponse.SSLTunnelCertHash))
                    {
                        string existingHash = string.Empty;
                        // If reading the current certificate throws, existingHash stays empty, so
                        // for token-style accounts any non-empty hash from the server counts as
                        // different and is stored.
                        try
                        {
                            existingHash = _objAccount.ClientCertificate;
                        }
                        catch (Exception)
                        {

                        }

                        // Token, JWT and MFA accounts store the hash, and only when it differs;
                        // other methods, such as SAML, store the full certificate text whenever
                        // both values are present.
                        if(_objAccount.AuthMethod == Accounts.AuthMethod.Token ||
                            _objAccount.AuthMethod == Accounts.AuthMethod.JWT ||
                            _objAccount.AuthMethod == Accounts.AuthMethod.MFA)
                        {
                            if (!pResponse.SSLTunnelCertHash.Equals(existingHash))
                            {
                                log.Info("Certificate from GetAccountInfo Api Call Response was different ==> updating certificate.");
                                _objAccount.ClientCertificate = pResponse.SSLTunnelCertHash;
                            }
                        }
                        else
                        {
                            log.Info("Saml Certificate from GetAccountInfo Api Call Response was different ==> updating certificate.");
                            _objAccount.ClientCertificate = pResponse.SSLTunnelCert;
                        }
                    }

                        // The two-factor secret is copied only for MFA accounts; email and the
                        // confirmed flag are copied for every method.
                        if(_objAccount.AuthMethod == Accounts.AuthMethod.MFA)
                        {
                            _objAccount.TwoFactorSecret = pResponse.TwoFactorSecret;
                        }
                        _objAccount.Email = pResponse.Email;
                        _objAccount.Confirmed = pResponse.Confirmed;
                        // A confirmed account, or an expiry of zero or less, leaves the previous
                        // confirmation expiry date in place; the seconds are a Unix time converted
                        // by UnixTimeToDateTime.
                        if (!pResponse.Confirmed && pResponse.ConfirmationExpiryDateSeconds > 0)
                        {
                            _objAccount.ConfirmationExpiryDate = Utilities.UnixTimeStamp.UnixTimeToDateTime(pResponse.ConfirmationExpiryDateSeconds);
                        }
                        _objAccount.Trial = pResponse.IsTrial;
                        // The same rule applies to trials: IsTrial true with a stamp of 0 updates
                        // the Trial flag but not the expiry date.
                        if (pResponse.IsTrial && pResponse.TrialExpiryDstamp > 0)
                        {
                            _objAccount.TrialExpiryDate = Utilities.UnixTimeStamp.UnixTimeToDateTime(pResponse.TrialExpiryDstamp);
                        }
                }
                // The account is saved once all fields are set, on every successful response.
                AccountFactory.getInstance().Update(_objAccount);
                log.Info("GetAccountInfo Api Task completed successfully!");
            }
            else
            {
                log.Info("GetAccountInfo Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        /// <summary>
        /// A failed reply with status ApiError_NotLoggedIn and a known account is retried after a
        /// fresh logon; every other reply goes straight to base.handle.
        /// </summary>
        public override void handle(BaseApiResponse pResponse, string pResponseUrl)
        {
            if (pResponse.Success == false && pResponse.Status == (int)ApiStatusCode.ApiError_NotLoggedIn && _objAccount != null)
            {
                
                // SAML accounts get a logon task built from their email, others one built from the
                // account and its stored password.
                var logonTask = _objAccount.AuthMethod == Accounts.AuthMethod.SAML
                    ? ApiTaskFactory.getInstance().CreateLogonApiTask(_objAccount.Email)
                    : ApiTaskFactory.getInstance().CreateLogonApiTask(_objAccount, _objAccount.Password, null);
                logonTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        StringArguments["Token"] = _objAccount.Token;
                        // Calls the override; because the token is now filled it goes straight to
                        // base.sendAsync, and the new response comes back through handle.
                        sendAsync();
                    }
                    else
                    {
                        // On logon failure the original response takes the logon's message and
                        // status before base.handle, so callers see why the logon failed instead
                        // of the not-logged-in status.
                        pResponse.Message = e.Response.Message;
                        pResponse.Status = e.Response.Status;
                        base.handle(pResponse, pResponseUrl);
                    }
                });
                // Uses the same logon choice as sendAsync.
                if (_objAccount.AuthMethod == Accounts.AuthMethod.SAML && !DaldeNor.CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                {
                    logonTask.sendAsync(_objAccount.SamlUsername, _objAccount.Password);
                }
                else
                {
                    logonTask.sendAsync();
                }

            }
            else
            {
                base.handle(pResponse, pResponseUrl);
            }
        }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetAccountInfoApiTask).Name);
    }
}
