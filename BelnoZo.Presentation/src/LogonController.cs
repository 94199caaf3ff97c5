/*
 * Drives the logon dialog for the accounts that AccountFactory.GetAll returns. It fills the form,
 * handles logon, logoff, forgot-password and add-account clicks, and keeps its account list in
 * step with factory update and delete events until the form closes. A logon goes through
 * attemptLogon, which first tries to open the account's client certificate with a password hashed
 * according to the authentication method. If the certificate opens, a confirmed account goes to
 * AccountTask; otherwise a logon API call or an account-info request is sent, and its callback
 * runs attemptLogon again. Results come back through AccountTask events, API task callbacks and,
 * for form-based SAML, the static events of SamlBrowserController. Fields such as
 * _unhashedPassword and _blnRemember carry state between these callbacks, so they reflect the most
 * recent attemptLogon call.
 */
using ErrorHandling;
using Logging;
using Utilities;
using System;
using System.Security.Cryptography.X509Certificates;
using BelnoZo.Business;
using Accounts;
using System.Security;
using System.Collections.Generic;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using DaldeNor;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.Saml;
using System.Linq;

namespace BelnoZo.Presentation
{
    public class LogonController : 
		BaseController<ILogon, LogonFormInfo>
    {
        /// <summary>
        /// Maps an account email to the AuthMethod it had when an invalid-logon event arrived.
        /// Continue_AccountInValidLogOnEvent compares it with the account's method after the status
        /// check has answered.
        /// </summary>
        private Dictionary<string, AuthMethod> _backupDic;
        private List<Account> _lstAccounts;
        /// <summary>
        /// Password value chosen in the certificate-less branch of attemptLogon: the incoming value
        /// for Windows, ApiKey and two-factor accounts, and the unhashed value for the others.
        /// </summary>
        private string _strSecurePwd;
        /// <summary>
        /// Remember-password choice saved in the certificate-less branch, so that the retries
        /// started from objGetCertificateTask_OnApiMsgHandled reuse it.
        /// </summary>
        private bool _blnRemember = false;
        /// <summary>
        /// Set on the first failed account-info response and never cleared here. Only one
        /// deprecated-method retry can happen for the whole lifetime of this controller.
        /// </summary>
        private bool _blnTriedDepricatedLogonMethod = false;
        private readonly ILog log = LogManager.GetClassLogger("LogonController");
        /// <summary>
        /// The password as passed into attemptLogon, before any hashing. Retries reuse it, and it
        /// is also sent to the logon API for SAML accounts that are not on a domain machine.
        /// </summary>
        private string _unhashedPassword;


		#region Constructor/Destructor

		public LogonController(ILogon pGuiInterface)
			: base(pGuiInterface)
		{
		}

        public LogonController(ILogon pGuiInterface, LogonFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
		{
		}

		#endregion
	
	
		#region Initialisation
        /// <summary>
        /// Subscribes to the form events, loads all accounts and pushes their logon state to the
        /// form. This must happen before load, because _GuiInterface_load walks _lstAccounts.
        /// </summary>
        protected override void initialise()
        {
            _backupDic = new Dictionary<string, AuthMethod>();

            _GuiInterface.logonClicked += new genericEventHandler<string, string, string, bool>(btnLogon_Clicked);
            _GuiInterface.logoffClicked += new genericEventHandler<string>(btnLogoff_Clicked);
            _GuiInterface.forgotPasswordClicked += new genericEventHandler<string>(lnkForgotPassword_Clicked);
            _GuiInterface.closed += new ClosedEventHandler(Form_Closed);
            _GuiInterface.addAccountClicked += _GuiInterface_addAccountClicked;
            _GuiInterface.load += _GuiInterface_load;

            _lstAccounts = new List<Account>(AccountFactory.GetAll());


            // Runs before the GUI state is built, so a stored password that has already expired is
            // gone before load can fill it in or use it for an automatic logon.
            _lstAccounts.ForEach(CheckPasswordExpiry);

            Dictionary<string, GUILogonState> dicAcc = new Dictionary<string, GUILogonState>();
            foreach (Account objAcc in _lstAccounts)
            {
                GUILogonState guiLogonState = GUILogonState.Missing;
                // NotSet is turned into LoggedOff here, so later checks for LoggedOff, such as the
                // two-factor test below, also cover accounts that had no status.
                switch (objAcc.LogonStatus)
                {
                    case LogonStatus.LoggedOn:
                        guiLogonState = GUILogonState.LoggedOn;
                        break;
                    case LogonStatus.NotSet:
                        objAcc.LogonStatus = LogonStatus.LoggedOff;
                        guiLogonState = GUILogonState.Missing;
                        break;
                    case LogonStatus.LoggedOff:
                        guiLogonState = GUILogonState.Missing;
                        break;
                }

                // If two accounts share an email, the first one keeps its state in the map.
                if (!dicAcc.ContainsKey(objAcc.Email))
                {
                    dicAcc.Add(objAcc.Email, guiLogonState);
                }
            }

            _GuiInterface.SetAccounts(dicAcc);

            foreach (var account in _lstAccounts)
            {
                // The forgot-password link is offered to every account except those using SAML.
                _GuiInterface.AllowForgotPassword(account.Email, account.AuthMethod != AuthMethod.Saml);
                // Only two-factor accounts that are logged off get the code field. Any other
                // account, including a logged-on two-factor account, has it hidden.
                if (account.AuthMethod == AuthMethod.TwoFactorAuth && account.LogonStatus == LogonStatus.LoggedOff)
                {
                    _GuiInterface.SetUseTwoFactorAuth(account.Email, true);
                }
                else
                {
                    _GuiInterface.SetUseTwoFactorAuth(account.Email, false);
                }
            }
        }


        /// <summary>
        /// Clears the stored password once its expiry stamp lies in the past. A null stamp leaves
        /// the account unchanged.
        /// </summary>
        private void CheckPasswordExpiry(Account account)
        {
            if (account.PasswordExpiryDstamp != null)
            {
                DateTime unixTime = UnixTimeStampToDateTime((double)account.PasswordExpiryDstamp);

                // Both sides are local time, because UnixTimeStampToDateTime converts to local
                // time. For example, a stamp of 0 is the epoch and is always earlier than now, so
                // the stored password is dropped.
                if (unixTime < DateTime.Now)
                    account.StoredPwdEnc = null;
            }
        }

        /// <summary>
        /// Adds the seconds to the Unix epoch in UTC and then converts the result to local time.
        /// For example, 3600 gives one hour past the epoch, shifted into the machine's time zone.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }

        void _GuiInterface_addAccountClicked()
        {
            // In single-account mode the click does nothing; load also hides the button in that
            // mode.
            if (!Settings.SingleAccountMode)
            {
                GUIManager.show(new AddAccountWizardFormInfo());
            }
        }

        /// <summary>
        /// Detaches from the factory and AccountTask events, which otherwise keep calling this
        /// controller after the form has closed, and from the form's own events.
        /// </summary>
        private void Form_Closed(IForm sender)
        {
            AccountFactory.ObjectsUpdated -= this.AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted -= this.AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted -= this.AccountFactory_AllObjectsDeleted;

            AccountTask.getInstance().AccountLoggedOnEvent -= LogonController_AccountLogedOnEvent;
            AccountTask.getInstance().AccountInValidLogOnEvent -= LogonController_AccountInValidLogOnEvent;

            // A new delegate with the same target and method removes the one added in initialise,
            // because delegates compare by target and method.
            _GuiInterface.logonClicked -= new genericEventHandler<string, string, string, bool>(btnLogon_Clicked);
            _GuiInterface.logoffClicked -= new genericEventHandler<string>(btnLogoff_Clicked);
            _GuiInterface.forgotPasswordClicked -= new genericEventHandler<string>(lnkForgotPassword_Clicked);
            _GuiInterface.closed -= new ClosedEventHandler(Form_Closed);
            _GuiInterface.load -= _GuiInterface_load;
        }

        /// <summary>
        /// Sets up each account's fields and may start automatic logons, then subscribes to the
        /// factory events. Form_Closed removes these subscriptions again.
        /// </summary>
        private void _GuiInterface_load()
        {
            _GuiInterface.SetHideAddAccount(Settings.SingleAccountMode);
            _GuiInterface.SetUseComputerCredentials(false);

            foreach (Account objAcc in _lstAccounts)
            {
                // When remembering is not allowed, the stored password is dropped before the check
                // below, so such an account never gets its password filled in or an automatic
                // logon.
                if (!objAcc.AllowRememberPassword)
                {
                    objAcc.StoredPwdEnc = null;
                    _GuiInterface.AllowRememberPassword(objAcc.Email, false);
                }

                // Form-based SAML accounts take the else branch even when a password is stored, so
                // their stored password is neither shown nor used for an automatic logon.
                if (objAcc.StoredPwdEnc != null && objAcc.SamlType != SamlType.Form)
                {

                    _GuiInterface.SetPassword(objAcc.Email, objAcc.StoredPwdEnc);
                    _GuiInterface.SetRememberPassword(objAcc.Email, true);

                    // Automatic logon with the stored password needs an account that is not logged
                    // on, is confirmed and is not a two-factor account, because a two-factor
                    // account would also need a fresh code.
                    if (objAcc.LogonStatus != LogonStatus.LoggedOn && objAcc.Confirmed && objAcc.SamlType != SamlType.Form && objAcc.AuthMethod != AuthMethod.TwoFactorAuth)
                    {
                        // pRemember is true, so a successful logon keeps the stored password.
                        attemptLogon(objAcc, objAcc.StoredPwdEnc, true);
                    }
                }
                else
                {
                    if (objAcc.AuthMethod == AuthMethod.Saml)
                    {
                        // For FormWindowsCredentials accounts on a domain machine no field is
                        // prepared here, because the Windows session supplies the credentials.
                        if (objAcc.SamlType != SamlType.FormWindowsCredentials || !CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                        {
                            switch (objAcc.SamlType)
                            {
                                case SamlType.Form:
                                    // Form authentication is only enabled while the network is
                                    // reachable.
                                    _GuiInterface.SetSamlFormAuth(objAcc.Email, NetworkMonitor.IsNetworkAvailable());
                                    break;
                                default:
                                    _GuiInterface.SetUsername(objAcc.Email, objAcc.SamlUsername);
                                    break;
                            }
                        }
                    }

                    if (objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, true);
                        }
                        else
                        {
                            _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, false);
                        }
                    }
                }
            }

            AccountFactory.ObjectsUpdated += this.AccountFactory_ObjectsUpdated;
            AccountFactory.ObjectsDeleted += this.AccountFactory_ObjectsDeleted;
            AccountFactory.AllObjectsDeleted += this.AccountFactory_AllObjectsDeleted;
        }

		#endregion

        /// <summary>
        /// Hands a confirmed account with an opened certificate to the AccountTask singleton. The
        /// outcome arrives later through its logged-on or invalid-logon event.
        /// </summary>
        private void continueLogon(Account objAcc)
        {
            // Removed first, so logons in one session keep a single subscription of each handler.
            AccountTask.getInstance().AccountLoggedOnEvent -= LogonController_AccountLogedOnEvent;
            AccountTask.getInstance().AccountInValidLogOnEvent -= LogonController_AccountInValidLogOnEvent;
            AccountTask.getInstance().AccountLoggedOnEvent += LogonController_AccountLogedOnEvent;
            AccountTask.getInstance().AccountInValidLogOnEvent += LogonController_AccountInValidLogOnEvent;
            AccountTask.getInstance().logonAccount(objAcc);
        }

        /// <summary>
        /// Detaches both AccountTask handlers, records the account's current AuthMethod and asks
        /// the API for the account status. The error display only happens in
        /// Continue_AccountInValidLogOnEvent, after that response arrives.
        /// </summary>
        private void LogonController_AccountInValidLogOnEvent(string accountEmail)
        {
            AccountTask.getInstance().AccountLoggedOnEvent -= LogonController_AccountLogedOnEvent;
            AccountTask.getInstance().AccountInValidLogOnEvent -= LogonController_AccountInValidLogOnEvent;

            _backupDic[accountEmail] = AccountFactory.getByEmail(accountEmail).AuthMethod;

            var task = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(accountEmail);
            task.OnApiMsgHandled += objCheckAccountStatusApiResponse_OnApiMsgHandled;
            task.sendAsync();
        }

        /// <summary>
        /// Marks the account as missing on the form, shows the error, and shows the username or
        /// two-factor field again so the user can retry. attemptLogon also calls this directly when
        /// an offline two-factor check fails.
        /// </summary>
        private void Continue_AccountInValidLogOnEvent(string accountEmail)
        {
            Account objAcc = AccountFactory.getByEmail(accountEmail);

            _GuiInterface.SetLogonStatus(objAcc.Email, GUILogonState.Missing);

            displayErrorMessageAccordingToAccount(objAcc);

            // The password-expired warning replaces the error message only when no method was
            // recorded, or when the recorded method still matches the account's method after the
            // status check.
            if (!_backupDic.ContainsKey(objAcc.Email) || _backupDic[objAcc.Email] == objAcc.AuthMethod)
            {
                if (objAcc.PasswordExpired)
                {
                    _GuiInterface.SetMessage(LogCode.MFLicensePasswordExpiredWarning, GUIKnightRiderType.Stop);
                    _GuiInterface.SetPassword(objAcc.Email, String.Empty);
                    _GuiInterface.ClearTwoFactorAuthCode(objAcc.Email);
                }
            }

            if (objAcc.AuthMethod == AuthMethod.Saml)
            {
                _GuiInterface.SetUsername(objAcc.Email, objAcc.SamlUsername);
                _GuiInterface.UseUsername(objAcc.Email, true);
            }
            else if (objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
            {
                _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, true);
            }
        }

        /// <summary>
        /// Chooses the missing-secret message only for two-factor accounts flagged by the offline
        /// check in attemptLogon, and then clears the in-memory password in every case.
        /// </summary>
        private void displayErrorMessageAccordingToAccount(Account objAcc)
        {
            if (objAcc.AuthMethod == AuthMethod.TwoFactorAuth && objAcc.MissingTwoFactorSecret)
            {
                _GuiInterface.SetMessage(LogCode.TwoFactorAuthMissingTwoFactorSecret, GUIKnightRiderType.Stop);
            }
            else
                _GuiInterface.SetMessage(LogCode.LogonPasswordNotCorrect, GUIKnightRiderType.Stop);

            objAcc.Password = string.Empty;
        }

        /// <summary>
        /// Continues invalid-logon handling for the email that the status response carries.
        /// </summary>
        private void objCheckAccountStatusApiResponse_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckAccountStatusApiResponse> e)
        {
            Continue_AccountInValidLogOnEvent(e.Response.Email);
        }

        /// <summary>
        /// Only the invalid-logon handler is detached. The logged-on handler stays subscribed, and
        /// continueLogon removes it before adding it again.
        /// </summary>
        private void LogonController_AccountLogedOnEvent(string accountEmail)
        {
            AccountTask.getInstance().AccountInValidLogOnEvent -= LogonController_AccountInValidLogOnEvent;

            _GuiInterface.SetPassword(accountEmail, String.Empty);
            _GuiInterface.ClearMessage();

            AccountTask.getInstance().openNextWindow(accountEmail, false);

            // Stops at the first account that is not logged on. The form then stays open, and that
            // account and any later ones get no info request. The form closes only when every
            // listed account is logged on.
            foreach (Account acc in _lstAccounts)
            {
                if (acc.LogonStatus != LogonStatus.LoggedOn)
                {
                    return;
                }

                // OnAccountInfo later stores the returned two-factor secret, which the offline
                // two-factor check in attemptLogon needs.
                GetAccountInfo(acc, true, OnAccountInfo);
            }

            _GuiInterface.Close();

        }

        /// <summary>
        /// Copies the two-factor secret from a successful info response onto the factory's account
        /// with the response's email. An unknown email changes nothing.
        /// </summary>
        private void OnAccountInfo(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            GetAccountInfoApiTask task = (GetAccountInfoApiTask)sender;
            task.OnApiMsgHandled -= objGetCertificateTask_OnApiMsgHandled;
            Account objAccount = task.Account;

            if (e.Response.Success)
            {
                Account acc = AccountFactory.getByEmail(e.Response.Email);
                if (acc != null)
                {
                    acc.TwoFactorSecret = e.Response.TwoFactorSecret;
                }
            }
        }

        /// <summary>
        /// Clears the form and the local list together, so a later ObjectsUpdated event adds the
        /// accounts again as new ones.
        /// </summary>
        private void AccountFactory_AllObjectsDeleted()
        {
            // Remove all accounts currently in logon form.
            foreach (Account objAcc in _lstAccounts)
            {
                _GuiInterface.RemoveAccount(objAcc.Email);
            }

            _lstAccounts.Clear();
        }

        /// <summary>
        /// Closes the logon form once the last listed account has been deleted.
        /// </summary>
        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            foreach (Account objAccount in arrObjects)
            {
                _GuiInterface.RemoveAccount(objAccount.Email);
                _lstAccounts.Remove(objAccount);
            }

            if (_lstAccounts.Count == 0)
            {
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Contains uses Account's equality. An account that is not yet listed is added, and one
        /// that is not logged on is forced to LoggedOff and shown as Processing. Listed accounts
        /// only get their status and fields refreshed.
        /// </summary>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            foreach (Account objAcc in arrObjects)
            {
                if (!_lstAccounts.Contains(objAcc))
                {
                    _lstAccounts.Add(objAcc);
                    if (objAcc.LogonStatus == LogonStatus.LoggedOn)
                    {
                        _GuiInterface.AddAccount(objAcc.Email, GUILogonState.LoggedOn);
                    }
                    else
                    {
                        objAcc.LogonStatus = LogonStatus.LoggedOff;
                        _GuiInterface.AddAccount(objAcc.Email, GUILogonState.Processing);
                    }

                    _GuiInterface.AllowForgotPassword(objAcc.Email, objAcc.AuthMethod != AuthMethod.Saml);
                }
                else
                {
                    if (objAcc.LogonStatus == LogonStatus.NotSet)
                    {
                        _GuiInterface.SetLogonStatus(objAcc.Email, GUILogonState.Missing);
                    }
                    else if (objAcc.LogonStatus == LogonStatus.LoggedOn)
                    {
                        _GuiInterface.SetLogonStatus(objAcc.Email, GUILogonState.LoggedOn);
                        _GuiInterface.SetPassword(objAcc.Email, String.Empty);
                        _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, false);
                    }
                }

                // The password field is filled only for a stored and non-empty password, and not
                // while the status is NotSet. The remember box is ticked in both cases.
                if (objAcc.StoredPwdEnc != null && !String.IsNullOrEmpty(objAcc.Password))
                {
                    if (objAcc.LogonStatus != LogonStatus.NotSet)
                    {
                        _GuiInterface.SetPassword(objAcc.Email, objAcc.Password);
                    }

                    _GuiInterface.SetRememberPassword(objAcc.Email, true);
                }
            }
        }

        /// <summary>
        /// The email is appended to the configured URL as an EmailAddress parameter, and the page
        /// opens through BrowseTo.
        /// </summary>
        protected void lnkForgotPassword_Clicked(string pEmail)
        {
            BrowseTo(Settings.ForgotPasswordUrl + "&EmailAddress=" + pEmail);
        }

        private void btnLogoff_Clicked(string pEmail)
        {
            // The email match ignores case. An email that is not in the list makes the click do
            // nothing.
            Account objAcc = _lstAccounts.Find(delegate(Account arg)
            {
                return arg.Email.ToLower().Equals(pEmail.ToLower());
            });

            if(objAcc != null)
            {
                _GuiInterface.SetRememberPassword(objAcc.Email, false);
                if (objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
                {
                    _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, true);
                }
                else
                {
                    _GuiInterface.SetUseTwoFactorAuth(objAcc.Email, false);
                }

                _GuiInterface.ClearTwoFactorAuthCode(objAcc.Email);

                // The stored password is dropped and persisted, so load will not log this account
                // on again automatically. Form-based SAML accounts keep theirs.
                if (objAcc.StoredPwdEnc != null && objAcc.SamlType != SamlType.Form)
                {
                    objAcc.StoredPwdEnc = null;
                    AccountFactory.Update(objAcc);
                }

                AccountTask.getInstance().logoffAccount(objAcc, true);
            }
        }

        /// <summary>
        /// First throws when no listed account matches the email. The catch logs it, so such a
        /// click changes nothing.
        /// </summary>
        private void btnLogon_Clicked(string pEmail, string pSecurePassword, string pTwoFactorCode, bool pRemember)
        {
            try
            {
                Account objAcc = _lstAccounts.First(arg => arg.Email.ToLower().Equals(pEmail.ToLower()));
                // Only SAML accounts that use Windows credentials on a machine outside a domain
                // take the username the user typed.
                if (objAcc.AuthMethod == AuthMethod.Saml && !CurrentEnvironment.IsPartOfActiveDirectoryDomain && objAcc.SamlType == SamlType.FormWindowsCredentials)
                {
                    objAcc.SamlUsername = _GuiInterface.GetUsername(pEmail);
                }

                bool isNetworkAvailable = NetworkMonitor.IsNetworkAvailable();

                // A form-based SAML account with the network available uses its stored password;
                // every other case uses the value the user typed.
                attemptLogon(objAcc,
                    objAcc.SamlType == SamlType.Form && isNetworkAvailable ? objAcc.StoredPwdEnc : pSecurePassword,
                    pRemember, false, pTwoFactorCode);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                log.Error(ex);
            }
        }

        public static void RememberPassword(Account objAcc, string pSecurePassword)
        {
            try
            {
                if (!objAcc.Password.Equals(objAcc.StoredPwdEnc))
                {
                    objAcc.StoredPwdEnc = objAcc.Password;
                    BelnoZo.Business.AccountFactory.getInstance().Update(objAcc);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Tries to open the account's client certificate with a password derived from the input.
        /// If that works, the logon continues through AccountTask or a logon API call; if not, it
        /// goes through a token or account-info request, whose handler calls this method again.
        /// </summary>
        private void attemptLogon(Account objAcc, string pSecurePassword, bool pRemember, bool pUseDepricatedLogonMethod = false, string pTwoFactorCode = null)
        {
            objAcc.TwoFactorCode = pTwoFactorCode;
            // Saved before any hashing, so retries and API calls can use the original value.
            _unhashedPassword = pSecurePassword;
            // Sets the busy message and the Processing state. Every failure path later replaces
            // them through the invalid-logon handlers.
            _GuiInterface.SetMessage(GUIMessageCode.LogonPleaseWait, GUIKnightRiderType.KnightRider);
            _GuiInterface.SetLogonStatus(objAcc.Email, GUILogonState.Processing);

            X509Certificate2 Cert = null;

            try
            {
                string strSecureCert = objAcc.ClientCertificate;

                // Without a stored certificate the whole block is skipped: Cert stays null,
                // pSecurePassword is not hashed, and the offline two-factor check does not run.
                if (!String.IsNullOrEmpty(strSecureCert))
                {
                    byte[] bytesCert = Convert.FromBase64String(strSecureCert);
                    // SAML accounts open the certificate with createSecureHash of the account; the
                    // flag says whether the account uses form-based SAML.
                    if (objAcc.AuthMethod == AuthMethod.Saml)
                    {
                        objAcc.Password = _unhashedPassword = pSecurePassword;
                        pSecurePassword = Account.createSecureHash(objAcc, objAcc.AuthMethod == AuthMethod.Saml && objAcc.SamlType == SamlType.Form);
                    }
                    else
                    {
                        // The deprecated method, used by the one retry from
                        // objGetCertificateTask_OnApiMsgHandled, skips the ShortMD5 hash and opens
                        // the certificate with the password exactly as given.
                        if (!pUseDepricatedLogonMethod)
                        {
                            _unhashedPassword = pSecurePassword;
                            pSecurePassword = Crypter.ShortMD5(pSecurePassword);
                        }
                        if (objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
                        {
                            objAcc.TwoFactorCode = pTwoFactorCode;

                            // With no network the code is checked locally against the stored
                            // secret. A missing secret or a rejected code ends the attempt through
                            // Continue_AccountInValidLogOnEvent before the certificate is opened.
                            if (!NetworkMonitor.IsNetworkAvailable())
                            {
                                if (String.IsNullOrWhiteSpace(objAcc.TwoFactorSecret))
                                {
                                    objAcc.MissingTwoFactorSecret = true;
                                    Continue_AccountInValidLogOnEvent(objAcc.Email);
                                    return;
                                }

                                if (!GoogleAuthenticator.IsValid(objAcc.TwoFactorSecret, objAcc.TwoFactorCode, 4))
                                {
                                    objAcc.InvalidTwoFactorCode = true;
                                    Continue_AccountInValidLogOnEvent(objAcc.Email);
                                    return;
                                }
                            }
                        }
                    }
                    // The derived password is the key for the certificate bytes. A wrong key
                    // throws CryptographicException, which is caught below and leaves Cert null.
                    Cert = new X509Certificate2(bytesCert, pSecurePassword);
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                log.Error("CryptographicException occurred while logging on ==> Wrong password provided?");
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.Client_Certificate_Enter_Password_Error,
                    "Exception occurred while trying to open the Client certificate at logon!", ex);
            }

            // An opened certificate means the password matched, so the logon continues either
            // directly or after the confirmation check.
            if (Cert != null)
            {
                log.Info("Correct password was provided: continue logon.");
                // The status is set to LoggedOff and not LoggedOn here. The logged-on event from
                // AccountTask reports the actual logon.
                objAcc.LogonStatus = LogonStatus.LoggedOff;

                // Password should be available after logon in contrary to all other information that we only have if the user actively provides it!
                if (objAcc.AuthMethod == AuthMethod.Windows || objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
                {
                    objAcc.Password = _unhashedPassword;
                }

                objAcc.Certificate = Cert;

                // Not remembering drops and persists the stored password, except for form-based
                // SAML accounts. Remembering stores the current in-memory password only when it
                // differs from the stored one.
                if (!pRemember && objAcc.StoredPwdEnc != null && objAcc.SamlType != SamlType.Form)
                {
                    objAcc.StoredPwdEnc = null;
                    AccountFactory.Update(objAcc);
                }
                else if (pRemember && !objAcc.Password.Equals(objAcc.StoredPwdEnc))
                {
                    objAcc.StoredPwdEnc = objAcc.Password;
                    AccountFactory.Update(objAcc);
                }

                // Confirmed accounts skip the logon API. Unconfirmed ones go through the API, and
                // objCheckConfirmed_OnApiMsgHandled checks their confirmation.
                if (objAcc.Confirmed)
                {
                    continueLogon(objAcc);
                }
                else
                {
                    // Created without a password; the password is supplied later by sendAsync when
                    // needed.
                    LogonApiTask task = ApiTaskFactory.getInstance().CreateLogonApiTask(objAcc, null, pTwoFactorCode);
                    if (objAcc.AuthMethod != AuthMethod.Windows && objAcc.AuthMethod != AuthMethod.TwoFactorAuth
                        && objAcc.AuthMethod != AuthMethod.ApiKey)
                    {
                        // Only accounts that are not Windows, two-factor or ApiKey reach this
                        // switch, which picks how SAML authentication proceeds.
                        switch (objAcc.SamlType)
                        {
                            case SamlType.Form:
                                bool loggedOn = false;
                                // Kept so the handlers can be removed once this attempt's browser closes.
                                genericEventHandler<string> onSamlResponse = null, onPassword = null;
                                ClosingEventHandler onBrowserClosed = null;

                                // The lambda is stored in a local and subscribed in one statement,
                                // so the browser-closed handler can remove exactly this instance.
                                SamlBrowserController.samlResponseReceived += onSamlResponse = samlResponse =>
                                {
                                    // Any response, failed ones included, marks the attempt as
                                    // answered, so closing the browser then adds no password
                                    // message.
                                    loggedOn = true;
                                    LogonApiResponse logonApiResponse = new LogonApiResponse(samlResponse);

                                    if (logonApiResponse.Success)
                                    {
                                        objAcc.Token = logonApiResponse.Token;
                                        GetAccountInfo(objAcc, true, objGetCertificateTask_OnApiMsgHandled);
                                    }
                                    else if (logonApiResponse.Status == 3801)
                                    {
                                        Continue_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                    else
                                    {
                                        LogonController_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                };

                                SamlBrowserController.passwordReceived += onPassword = password =>
                                {
                                    // The password captured in the browser becomes both the
                                    // in-memory and the stored password.
                                    objAcc.StoredPwdEnc = objAcc.Password = password;
                                };

                                SamlBrowserController.browserClosed += onBrowserClosed = () =>
                                {
                                    // The static events outlive this controller, so a later attempt's
                                    // browser must not reach these handlers.
                                    SamlBrowserController.samlResponseReceived -= onSamlResponse;
                                    SamlBrowserController.passwordReceived -= onPassword;
                                    SamlBrowserController.browserClosed -= onBrowserClosed;

                                    if (!loggedOn)
                                    {
                                        this._GuiInterface.ClearMessage();
                                        this._GuiInterface.SetMessage(LogCode.LogonPasswordNotCorrect, GUIKnightRiderType.Stop);
                                    }
                                };

                                // Returns right after opening the browser, so the LogonApiTask
                                // created above is never sent on this path. The second argument
                                // says whether an in-memory password exists.
                                GUIManager.show(new SamlBrowserFormInfo(new Uri(LogonApiTask.samlAuhtUrl(objAcc.Email, !String.IsNullOrEmpty(objAcc.Password)))));
                                return;
                            default:
                                // If the server offers form authentication, the account switches
                                // to form-based SAML so a later attempt takes the browser path;
                                // otherwise the logon is treated as invalid.
                                task.AuthenticationIsRequested += (sender, host, authMethods) =>
                                {
                                    if (authMethods.Contains("form"))
                                    {
                                        SetAccountSamlAuthToForm(objAcc);
                                    }
                                    else
                                    {
                                        LogonController_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                };
                                break;
                        }
                    }

                    // A successful logon stores the token and checks confirmation through account
                    // info. The numbered statuses branch to the unconfirmed-account flow or the
                    // account-expired form, and any other failure goes to the invalid-logon flow.
                    task.OnApiMsgHandled += (sender, e) =>
                    {
                        if (e.Response.Success)
                        {
                            objAcc.Token = e.Response.Token;
                            GetAccountInfo(objAcc, true, objCheckConfirmed_OnApiMsgHandled);
                        }
                        else if (e.Response.Status == 3801)
                        {
                            try
                            {
                                handleUnconfirmedAccount(objAcc);
                            }
                            catch (Exception ex)
                            {
                                Singleton<ErrorReportManager>.Instance.Report(LogCode.Client_Account_Handle_Account_Error,
                                    "Failed handleUnconfirmedAccount in logonController.", ex);
                                _GuiInterface.SetMessage(LogCode.Client_Account_Handle_Account_Error,
                                    GUIKnightRiderType.Stop);
                            }
                        }
                        else if (e.Response.Status == 4005)
                        {
                            GUIManager.show(new AccountExpiredFormInfo(objAcc));
                            _GuiInterface.SetLogonStatus(objAcc.Email, GUILogonState.Missing);
                            _GuiInterface.SetMessage(LogCode.AccountExpired, GUIKnightRiderType.Stop);
                        }
                        else
                        {
                            LogonController_AccountInValidLogOnEvent(objAcc.Email);
                        }
                    };

                    // Windows, two-factor and ApiKey accounts, and any account on a domain
                    // machine, send without explicit credentials; the others send the SAML
                    // username and the unhashed password.
                    if (objAcc.AuthMethod == AuthMethod.Windows || objAcc.AuthMethod == AuthMethod.TwoFactorAuth
                        || objAcc.AuthMethod == AuthMethod.ApiKey || CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                    {
                        task.sendAsync();
                    }
                    else
                    {
                        task.sendAsync(objAcc.SamlUsername, _unhashedPassword);
                    }
                }
            }
            else //get account session (need API to provide certificate though)
            {
                // No certificate could be opened, so the remember choice and password are kept in
                // fields for the retry that the account-info response starts.
                _blnRemember = pRemember;
                if (objAcc.AuthMethod == AuthMethod.Windows || objAcc.AuthMethod == AuthMethod.ApiKey
                    || objAcc.AuthMethod == AuthMethod.TwoFactorAuth)
                {
                    // pSecurePassword already holds the hash made above when a certificate string
                    // existed; otherwise it is the value passed in.
                    _strSecurePwd = pSecurePassword;
                    objAcc.Password = pSecurePassword;
                }
                else
                {
                    _strSecurePwd = _unhashedPassword;
                    objAcc.Password = _unhashedPassword;
                }

                // Without a token the logon API is called first; with a token the method goes
                // straight to account info.
                if (String.IsNullOrEmpty(objAcc.Token))
                {
                    // Unlike the certificate path, this task receives the unhashed password when
                    // it is created.
                    LogonApiTask task = ApiTaskFactory.getInstance().CreateLogonApiTask(objAcc, _unhashedPassword, pTwoFactorCode);

                    if (objAcc.AuthMethod != AuthMethod.Windows && objAcc.AuthMethod != AuthMethod.TwoFactorAuth
                        && objAcc.AuthMethod != AuthMethod.ApiKey)
                    {
                        switch (objAcc.SamlType)
                        {
                            case SamlType.Form:
                                bool loggedOn = false;
                                // Kept so the handlers can be removed once this attempt's browser closes.
                                genericEventHandler<string> onSamlResponse = null, onPassword = null;
                                ClosingEventHandler onBrowserClosed = null;

                                // Here the browser is opened with the stored password, and the
                                // handlers are attached after it opens.
                                GUIManager.show(new SamlBrowserFormInfo(new Uri(LogonApiTask.samlAuhtUrl(objAcc.Email, !String.IsNullOrEmpty(objAcc.Password))), objAcc.StoredPwdEnc));

                                SamlBrowserController.samlResponseReceived += onSamlResponse = samlResponse =>
                                {
                                    LogonApiResponse logonApiResponse = new LogonApiResponse(samlResponse);

                                    if (logonApiResponse.Success)
                                    {
                                        // Here only a successful response counts as logged on, so
                                        // a failed response also ends with the password message
                                        // when the browser closes.
                                        loggedOn = true;

                                        objAcc.Token = logonApiResponse.Token;
                                        GetAccountInfo(objAcc, true, objGetCertificateTask_OnApiMsgHandled);
                                    }
                                    else if (logonApiResponse.Status == 3801)
                                    {
                                        Continue_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                    else
                                    {
                                        LogonController_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                };

                                SamlBrowserController.passwordReceived += onPassword = password =>
                                {
                                    objAcc.StoredPwdEnc = objAcc.Password = password;
                                };

                                SamlBrowserController.browserClosed += onBrowserClosed = () =>
                                {
                                    // The static events outlive this controller, so a later attempt's
                                    // browser must not reach these handlers.
                                    SamlBrowserController.samlResponseReceived -= onSamlResponse;
                                    SamlBrowserController.passwordReceived -= onPassword;
                                    SamlBrowserController.browserClosed -= onBrowserClosed;

                                    if (!loggedOn)
                                    {
                                        this._GuiInterface.ClearMessage();
                                        this._GuiInterface.SetMessage(LogCode.LogonPasswordNotCorrect, GUIKnightRiderType.Stop);
                                    }
                                };
                                return;
                            default:
                                task.AuthenticationIsRequested += (sender, host, authMethods) =>
                                {
                                    if (authMethods.Contains("form"))
                                    {
                                        SetAccountSamlAuthToForm(objAcc);
                                    }
                                    else
                                    {
                                        LogonController_AccountInValidLogOnEvent(objAcc.Email);
                                    }
                                };
                                break;
                        }
                    }

                    task.OnApiMsgHandled += (sender, e) =>
                    {
                        if (e.Response.Success)
                        {
                            objAcc.Token = e.Response.Token;
                            // On success the info handler runs attemptLogon again with the saved
                            // unhashed password.
                            GetAccountInfo(objAcc, true, objGetCertificateTask_OnApiMsgHandled);
                        }
                        else if (e.Response.Status == 3801)
                        {
                            Continue_AccountInValidLogOnEvent(objAcc.Email);
                        }
                        else
                        {
                            LogonController_AccountInValidLogOnEvent(objAcc.Email);
                        }
                    };

                    if (objAcc.AuthMethod == AuthMethod.Windows || objAcc.AuthMethod == AuthMethod.TwoFactorAuth
                        || objAcc.AuthMethod == AuthMethod.ApiKey || CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                    {
                        task.sendAsync();
                    }
                    else
                    {
                        task.sendAsync(objAcc.SamlUsername, _unhashedPassword);
                    }
                }
                else
                {
                    // An existing token skips the logon call and goes straight to the account-info
                    // request.
                    GetAccountInfo(objAcc, true, objGetCertificateTask_OnApiMsgHandled);
                }
            }
        }

        /// <summary>
        /// Changes only the in-memory SAML type, which sends a later attempt down the browser path.
        /// </summary>
        private void SetAccountSamlAuthToForm(Account objAcc)
        {
            objAcc.SamlType = SamlType.Form;
        }

        /// <summary>
        /// Sends an account-info request and attaches the account to the task, so the handler can
        /// get it back from the sender. SAML accounts get a salt if they have none, plus a salted
        /// hash: of an empty string for Windows-credential accounts on a domain machine, and of the
        /// password otherwise.
        /// </summary>
        private void GetAccountInfo(Account objAccount, bool extendInfo, BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler handler)
        {
            IApiTask<GetAccountInfoApiResponse> task;
            if (objAccount.AuthMethod == AuthMethod.Saml)
            {
                if (String.IsNullOrEmpty(objAccount.PwdSalt))
                {
                    objAccount.PwdSalt = Crypter.generateSalt();
                }

                if (objAccount.SamlType == SamlType.FormWindowsCredentials && CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                {
                    task = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, extendInfo, Account.createSecureHash(objAccount.PwdSalt, ""), objAccount.PwdSalt, SamlType.FormWindowsCredentials);
                }
                else
                {
                    task = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, extendInfo, Account.createSecureHash(objAccount.PwdSalt, objAccount.Password), objAccount.PwdSalt, SamlType.FormWindowsCredentials);
                }
            }
            else
            {
                task = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, extendInfo);
            }

            (task as GetAccountInfoApiTask).Account = objAccount;
            task.OnApiMsgHandled += handler;
            task.sendAsync();
        }

        /// <summary>
        /// Detaches itself first, so each info task reaches this handler only once.
        /// </summary>
        private void objGetCertificateTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            GetAccountInfoApiTask task = (GetAccountInfoApiTask)sender;
            task.OnApiMsgHandled -= objGetCertificateTask_OnApiMsgHandled;
            Account objAccount = task.Account;

            if (e.Response.Success)
            {
                // Success runs the whole attempt again with the saved password and remember
                // choice; the branches above then decide how it continues.
                attemptLogon(objAccount, _unhashedPassword, _blnRemember);
            }
            else if (e.Response.Status.Equals(4005))
            {
                GUIManager.show(new AccountExpiredFormInfo(objAccount));
                _GuiInterface.SetLogonStatus(objAccount.Email, GUILogonState.Missing);
                _GuiInterface.SetMessage(LogCode.AccountExpired, GUIKnightRiderType.Stop);
            }
            else if (!_blnTriedDepricatedLogonMethod)
            {
                // The flag is set before the retry, so a second failure goes to the invalid-logon
                // flow and does not loop.
                _blnTriedDepricatedLogonMethod = true;
                attemptLogon(objAccount, _unhashedPassword, _blnRemember, true);
            }
            else
            {
                LogonController_AccountInValidLogOnEvent(objAccount.Email);
            }
        }

        /// <summary>
        /// Detaches itself, persists confirmation when the response reports it, then continues the
        /// logon or handles the account as unconfirmed.
        /// </summary>
        private void objCheckConfirmed_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            GetAccountInfoApiTask task = (GetAccountInfoApiTask)sender;
            task.OnApiMsgHandled -= objCheckConfirmed_OnApiMsgHandled;
            Account objAccount = task.Account;

            if (e.Response.Confirmed)
            {
                objAccount.Confirmed = true;
                AccountFactory.Update(objAccount);
            }

            // Checks the account's flag and not only the response, so an account that was already
            // confirmed also continues.
            if (objAccount.Confirmed)
            {
                continueLogon(objAccount);
            }
            else
            {
                try
                {
                    handleUnconfirmedAccount(objAccount);
                }
                catch (Exception ex)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.Client_Account_Handle_Account_Error,
                        "Failed objCheckConfirmed_OnApiMsgHandled in logonController.", ex);
                    _GuiInterface.SetMessage(LogCode.Client_Account_Handle_Account_Error, GUIKnightRiderType.Stop);
                }
            }
        }

        /// <summary>
        /// Shows the expired form when the confirmation deadline has passed, and the confirmation
        /// form with the remaining whole days otherwise. Then it closes the logon form unless
        /// another listed account still needs a logon.
        /// </summary>
        private void handleUnconfirmedAccount(Account objAcc)
        {
            TimeSpan diffDates = objAcc.ConfirmationExpiryDate.Subtract(DateTime.Now);

            if (diffDates.TotalMilliseconds < 0)
            {
                GUIManager.show(new AccountExpiredFormInfo(objAcc));
            }
            else
            {
                // Days truncates; for example, 2 days and 23 hours left are passed as 2.
                GUIManager.show(new AccountConfirmationFormInfo(objAcc, diffDates.Days));
            }

            this._GuiInterface.ClearMessage();

            bool allLoggedOn = false;
            foreach (Account acc in _lstAccounts)
            {
                // The email comparison ignores case. The flag becomes true as soon as any other
                // account is not logged on, and then the form stays open.
                if (acc.LogonStatus != LogonStatus.LoggedOn && objAcc.Email.ToLower() != acc.Email.ToLower())
                {
                    allLoggedOn = true;
                    break;
                }
            }

            if (!allLoggedOn)
            {
                _GuiInterface.Close();
            }
        }
    }
}
