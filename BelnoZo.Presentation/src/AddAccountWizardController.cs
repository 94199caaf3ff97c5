/*
 * Runs the add-account wizard. It reacts to form events, asks the server for the account status of
 * the typed email, and then either creates a new account or signs in an existing one using basic,
 * two-factor or SAML authentication. After a successful logon it fetches account info and file
 * servers, stores workspaces and ACLs, logs the account on and closes the form. Each server call
 * is asynchronous, and each handler unsubscribes itself before acting. Fields such as
 * _objAccountStatus, _authmethod, _samlType, _idpHost, _authMethods, _password, _sSalt and _token
 * are filled by earlier callbacks and read by later ones, so the steps depend on that order.
 */
using Accounts;
using Client.Vault;
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.Saml;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Xml;
using Utilities;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Presenter for IAddAccountWizard. All the work happens in event handlers attached in
    /// initialise, and results travel through the instance fields below.
    /// </summary>
    public class AddAccountWizardController : BaseController<IAddAccountWizard, AddAccountWizardFormInfo>
    {
        /// <summary>
        /// One-shot timer that delays marking a well-formed email as valid. It is replaced on every
        /// email change and disposed before it is replaced.
        /// </summary>
        private Timer _tmrEmailAddressCheck;
        /// <summary>
        /// Current wizard step. btnContinue_Click switches on it, and undefined means the server
        /// has not yet classified the email.
        /// </summary>
        private GUIAccountStatus _objAccountStatus;
        /// <summary>
        /// True when the form info supplied an account status on load. While it is true,
        /// _GuiInterface_emailChanged returns at once, so the prefilled step is not reset.
        /// btnCancel_Click clears it.
        /// </summary>
        private bool _blnHasInitialData = false;
        /// <summary>
        /// Identity-provider host reported through AuthenticationIsRequested when the browser form
        /// is not used. It is null until then and is copied onto every later LogonApiTask.
        /// </summary>
        private Uri _idpHost = null;
        /// <summary>
        /// Authentication method from the last successful status check. handleLogonResponse and the
        /// account-info handler branch on it, while the create and existing-account paths read the
        /// copy in MyFormInfo.AuthMethod instead.
        /// </summary>
        private AuthMethod _authmethod = AuthMethod.basic;
        /// <summary>
        /// Salt for the SAML secure hash. handleLogonResponse generates a new one, or
        /// AddExistingAccount takes it from the stored account. It is then passed to
        /// AccountFactory.createFromApiXml.
        /// </summary>
        private string _sSalt = null;
        /// <summary>
        /// Token from the last successful logon response. The account-info handler writes it onto
        /// the account.
        /// </summary>
        private string _token = null;
        /// <summary>
        /// Password from the SAML browser, or the create password once an account has been created.
        /// Wherever `_password ?? ...` appears, a non-null value here wins over the password typed
        /// in the form.
        /// </summary>
        private string _password  = null;
        /// <summary>
        /// Set to ie when the identity provider offers "form" authentication, and otherwise left as
        /// direct. It chooses between the two secure-hash variants and is saved on SAML accounts.
        /// </summary>
        private SamlType _samlType = SamlType.direct;
        /// <summary>
        /// Authentication methods reported by the identity provider, empty until
        /// AuthenticationIsRequested fills them. A SAML logon passes them to sendAsync only when
        /// the list is non-empty.
        /// </summary>
        private IEnumerable<string> _authMethods = new List<string>();

        /// <summary>
        /// Write-only access to the current step for derived classes. Setting it changes neither
        /// the form nor the validation state.
        /// </summary>
        protected virtual GUIAccountStatus AccountStatus
        {
            set { this._objAccountStatus = value; }
        }

        public AddAccountWizardController(IAddAccountWizard pGuiInterface)
            : base(pGuiInterface)
        {
        }

        /// <summary>
        /// The form info passed here is read in _GuiInterface_load to prefill fields and possibly
        /// to skip the status check.
        /// </summary>
        public AddAccountWizardController(IAddAccountWizard pGuiInterface, AddAccountWizardFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// Attaches the controller to the form's events. Each subscription uses a new delegate,
        /// which C# removal matches by target and method, so the matching -= calls in
        /// _GuiInterface_closed detach them.
        /// </summary>
        protected override void initialise()
        {
            this._GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            this._GuiInterface.continueClicked += new ClickEventHandler(btnContinue_Click);
            this._GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            this._GuiInterface.emailChanged += new genericEventHandler<string>(_GuiInterface_emailChanged);
            this._GuiInterface.retryClicked += new ClickEventHandler(_GuiInterface_retryClicked);
            this._GuiInterface.resendConfirmationMailClicked += new ClickEventHandler(_GuiInterface_resendConfirmationMailClicked);
            this._GuiInterface.nextClicked += new ClickEventHandler(_GuiInterface_nextClicked);
            this._GuiInterface.termsOfServiceClicked += new ClickEventHandler(_GuiInterface_termsOfServiceClicked);
            this._GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Detaches the form handlers and the logged-on handler. That handler is attached only in
        /// the file-servers step, but removing a delegate that was never added does nothing in C#.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            this._GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            this._GuiInterface.continueClicked -= new ClickEventHandler(btnContinue_Click);
            this._GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            this._GuiInterface.emailChanged -= new genericEventHandler<string>(_GuiInterface_emailChanged);
            this._GuiInterface.retryClicked -= new ClickEventHandler(_GuiInterface_retryClicked);
            this._GuiInterface.resendConfirmationMailClicked -= new ClickEventHandler(_GuiInterface_resendConfirmationMailClicked);
            this._GuiInterface.termsOfServiceClicked -= new ClickEventHandler(_GuiInterface_termsOfServiceClicked);
            this._GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
            AccountTask.getInstance().AccountLoggedOnEvent -= new AccountLogedOn(AddAccountWizardController_AccountLogedOnEvent);

            // Exit Client if user closes the form
            if (AccountFactory.GetAll().Count == 0)
            {
                GUIManager.exit(false);
            }
        }

        /// <summary>
        /// First shows the undefined step. If the form info carries a status, the wizard adopts it
        /// as valid and jumps straight to that step without a server check.
        /// </summary>
        private void _GuiInterface_load()
        {
            this._objAccountStatus = GUIAccountStatus.undefined;
            this._GuiInterface.SetAccountStatus(this._objAccountStatus);

            if (this.MyFormInfo.AccountStatus != GUIAccountStatus.undefined)
            {
                // The flag is set before the email field is filled below, so an email change
                // caused by prefilling cannot reset the adopted step.
                this._blnHasInitialData = true;
                this._objAccountStatus = this.MyFormInfo.AccountStatus;
                this._GuiInterface.SetAccountStatus(this.MyFormInfo.AccountStatus);
                this._GuiInterface.SetValidationStatus(GUIValidationStatus.valid);
            }

            // Each field is copied only when non-null, so missing values leave the form's own
            // defaults in place.
            if (this.MyFormInfo.ConfirmPassword != null)
                this._GuiInterface.SetConfirmedPassword(this.MyFormInfo.ConfirmPassword);
            if (this.MyFormInfo.CreatePassword != null)
                this._GuiInterface.SetCreatePassword(this.MyFormInfo.CreatePassword);
            if (this.MyFormInfo.EmailAddress != null)
                this._GuiInterface.SetEmailAddress(this.MyFormInfo.EmailAddress);
            if (this.MyFormInfo.FirstName != null)
                this._GuiInterface.SetFirstName(this.MyFormInfo.FirstName);
            if (this.MyFormInfo.LastName != null)
                this._GuiInterface.SetLastName(this.MyFormInfo.LastName);
            if (this.MyFormInfo.Password != null)
                this._GuiInterface.SetPassword(this.MyFormInfo.Password);

            // The form is activated only after every field has been filled.
            this._GuiInterface.activate();
        }

        /// <summary>
        /// Shows a busy message and asks the server to resend the confirmation mail for the current
        /// email. The result arrives in objApiTask_OnApiMsgHandled.
        /// </summary>
        private void _GuiInterface_resendConfirmationMailClicked()
        {
            this._GuiInterface.SetMessage(GUIMessageCode.resendConfirmationMailRequestSent, GUIKnightRiderType.active);
            IApiTask<ResendConfirmationEmailApiResponse> objApiTask = ApiTaskFactory.getInstance().CreateResendConfirmationEmailApiTask(this._GuiInterface.GetEmailAddress());
            objApiTask.OnApiMsgHandled += objApiTask_OnApiMsgHandled;
            objApiTask.sendAsync();
        }

        /// <summary>
        /// The task is referenced nowhere else, so the handler detaches itself first. On failure it
        /// reports the error, shows it and re-enables resending. On success it shows the
        /// confirmation and disables resending, so the mail is sent once per success.
        /// </summary>
        private void objApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<ResendConfirmationEmailApiResponse> e)
        {
            IApiTask<ResendConfirmationEmailApiResponse> objApiTask = sender as IApiTask<ResendConfirmationEmailApiResponse>;
            if (objApiTask != null)
            {
                objApiTask.OnApiMsgHandled -= new BaseApiTask<ResendConfirmationEmailApiResponse>.ApiMsgHandledEventHandler(objApiTask_OnApiMsgHandled);
            }

            //The request could not be send to the server
            if (!e.Response.Success)
            {
                ErrorReportManager.Instance.Report(LogCode.resendConfirmationMailResponseFailed, String.Format("Error while sending confirmation mail.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message), null);
                this._GuiInterface.SetMessage(LogCode.resendConfirmationMailResponseFailed, GUIKnightRiderType.inactive);

                //enable resendButton
                this._GuiInterface.SetAllowResendConfirmationMail(true);
            }
            else
            {
                this._GuiInterface.SetMessage(GUIMessageCode.resendConfirmationMailResponseOK, GUIKnightRiderType.none);
                this._GuiInterface.SetAllowResendConfirmationMail(false);
            }
        }

        private void _GuiInterface_termsOfServiceClicked()
        {
            // Opens the configured terms-of-service address with the system's default handler.
            Process.Start(Business.Settings.TermsOfServiceURL);
        }

        /// <summary>
        /// Retry repeats the server status check for whatever email is in the form now.
        /// </summary>
        private void _GuiInterface_retryClicked()
        {
            GetAccountStatus();
        }

        /// <summary>
        /// Dispatches on the current step. Existing and existing_logged_off sign in, create and
        /// create_invited register a new account, and undefined runs the status check.
        /// confirmation_expired and any other value do nothing.
        /// </summary>
        private void btnContinue_Click()
        {
            switch (this._objAccountStatus)
            {
                case GUIAccountStatus.existing:
                case GUIAccountStatus.existing_logged_off:
                    AddExistingAccount();
                    break;
                case GUIAccountStatus.create:
                case GUIAccountStatus.create_invited:
                    AddNewAccount();
                    break;
                case GUIAccountStatus.undefined:
                    GetAccountStatus();
                    break;
            }
        }

        /// <summary>
        /// Cancel works in two stages. If a step is known, the wizard returns to blank email entry
        /// and hides the SAML username field. If the step is already undefined, the form closes,
        /// which raises closed and may exit the application.
        /// </summary>
        private void btnCancel_Click()
        {
            // Clear Message if there is one
            this._GuiInterface.ClearMessage();
            this._blnHasInitialData = false;

            if (this._objAccountStatus != GUIAccountStatus.undefined)
            {
                this._objAccountStatus = GUIAccountStatus.undefined;
                this._GuiInterface.SetValidationStatus(GUIValidationStatus.neutral);
                this._GuiInterface.SetEmailAddress(string.Empty);
                this._GuiInterface.SetAccountStatus(GUIAccountStatus.undefined);
                this._GuiInterface.ShowSamlUsername(false);
                this._GuiInterface.Reset();
            }
            else
            {
                this._GuiInterface.Close();
            }
        }

        /// <summary>
        /// Next always asks the server again, even when a step is already known.
        /// </summary>
        private void _GuiInterface_nextClicked()
        {
            GetAccountStatus();
        }

        private void _GuiInterface_emailChanged(string pValue)
        {
            if (this._blnHasInitialData) return;

            this._objAccountStatus = GUIAccountStatus.undefined;
            this._GuiInterface.SetAccountStatus(this._objAccountStatus);

            if (String.IsNullOrEmpty(pValue))
            {
                this._GuiInterface.SetValidationStatus(GUIValidationStatus.neutral);
            }
            else
            {
                // The previous timer is disposed even when the new input turns out malformed, so a
                // stale timer cannot mark bad input as valid.
                if (this._tmrEmailAddressCheck != null)
                    this._tmrEmailAddressCheck.Dispose();

                if (EmailValidator.Validate(pValue))
                {
                    this._tmrEmailAddressCheck = new Timer();
                    // With AutoReset false the timer fires once, and its handler needs no stop
                    // call.
                    this._tmrEmailAddressCheck.AutoReset = false;
                    this._tmrEmailAddressCheck.Interval = 1000;
                    this._tmrEmailAddressCheck.Elapsed += new ElapsedEventHandler(_tmrEmailAddressCheck_Elapsed);
                    this._tmrEmailAddressCheck.Start();
                }
                else
                {
                    this._GuiInterface.SetValidationStatus(GUIValidationStatus.invalid);
                }
            }
        }

        /// <summary>
        /// Only marks the format as valid. The server-side status check still waits for next, retry
        /// or continue.
        /// </summary>
        private void _tmrEmailAddressCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            this._tmrEmailAddressCheck.Elapsed -= new ElapsedEventHandler(_tmrEmailAddressCheck_Elapsed);
            this._GuiInterface.SetValidationStatus(GUIValidationStatus.valid);
        }

        /// <summary>
        /// Asks the server how it classifies the current email. The working state is shown before
        /// sending, and the answer is handled in objTask_OnApiMsgHandled.
        /// </summary>
        private void GetAccountStatus()
        {
            IApiTask<CheckAccountStatusApiResponse> objTask = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(this._GuiInterface.GetEmailAddress());
            objTask.OnApiMsgHandled += objTask_OnApiMsgHandled;

            this._GuiInterface.SetValidationStatus(GUIValidationStatus.working);

            objTask.sendAsync();
        }

        /// <summary>
        /// If the email field was cleared while the request ran, the answer is discarded and the
        /// wizard shows invalid, plus the server message when Status is non-zero. Otherwise a
        /// success picks the step and the authentication path, and a failure shows invalid with a
        /// message chosen by status code.
        /// </summary>
        private void objTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckAccountStatusApiResponse> e)
        {
            (sender as IApiTask<CheckAccountStatusApiResponse>).OnApiMsgHandled -= new BaseApiTask<CheckAccountStatusApiResponse>.ApiMsgHandledEventHandler(objTask_OnApiMsgHandled);

            if (String.IsNullOrEmpty(this._GuiInterface.GetEmailAddress()))
            {
                if (e.Response.Status != 0)
                {
                    // Error
                    this._GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.inactive, e.Response.Message);
                }

                this._GuiInterface.SetValidationStatus(GUIValidationStatus.invalid);
            }
            else
            {
                if (e.Response.Success)
                {
                    // Stored on the form info because objCreateAccount_OnApiMsgHandled,
                    // AddExistingAccount and objLogonApiTask_OnApiMsgHandled read the method from
                    // there.
                    MyFormInfo.AuthMethod = e.Response.AuthMethod;

                    // Set account status
                    switch (e.Response.AccountStatus)
                    {
                        case "Pending":
                            this._objAccountStatus = GUIAccountStatus.create_invited;
                            break;
                        case "Existing":
                            this._objAccountStatus = GUIAccountStatus.existing;
                            break;
                        case "New":
                            // A new account is offered only when both account and workspace
                            // creation are enabled. Otherwise the early return leaves the step
                            // unchanged and skips every authentication setup below.
                            if (Business.Settings.EnableAccountCreation && Business.Settings.EnableWorkspaceCreation)
                            {
                                this._objAccountStatus = GUIAccountStatus.create;
                            }
                            else
                            {
                                this._GuiInterface.SetValidationStatus(GUIValidationStatus.invalid);
                                this._GuiInterface.SetMessage(LogCode.accountAddingAccountCouldNotBeCreated, GUIKnightRiderType.inactive);
                                return;
                            }
                            break;
                        case "ConfirmationExpired":
                            this._objAccountStatus = GUIAccountStatus.confirmation_expired;
                            break;
                        case "Invited":
                            this._objAccountStatus = GUIAccountStatus.existing_logged_off;
                            break;
                    }

                    this._GuiInterface.SetValidationStatus(GUIValidationStatus.valid);

                    this._authmethod = e.Response.AuthMethod;
                    // Basic and two-factor show the step immediately. For SAML the step is shown
                    // later, from AuthenticationIsRequested, once the identity provider has
                    // answered.
                    switch (e.Response.AuthMethod)
                    {
                        case AuthMethod.basic:
                            this._GuiInterface.SetAccountStatus(this._objAccountStatus);
                            break;
                        case AuthMethod.twofactor:
                            this._GuiInterface.SetTwoFactorAuth(true);
                            this._GuiInterface.SetAccountStatus(this._objAccountStatus);
                            break;
                        case AuthMethod.saml:
                            this._GuiInterface.SetMessage(GUIMessageCode.pleaseWaitConnectingToIDP, GUIKnightRiderType.active);

                            // Prepare a LogonApiTask to get the authentication methods
                            LogonApiTask objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(this._GuiInterface.GetEmailAddress());
                            objLogonApiTask.AuthenticationIsRequested += objLogonApiTask_AuthenticationIsRequested;
                            objLogonApiTask.OnApiMsgHandled += objLogonApiTask_OnApiMsgHandled;
                            objLogonApiTask.IdpHost = this._idpHost;
                            objLogonApiTask.sendAsync();
                            break;
                    }
                }
                else
                {
                    this._GuiInterface.SetValidationStatus(GUIValidationStatus.invalid);

                    // Banned and pending-removal accounts get their own messages, and every other
                    // failure gets the generic status-check message.
                    switch (e.Response.Status)
                    {
                        case (int)ResponseCode.AccountIsBanned:
                            this._GuiInterface.SetMessage(LogCode.accountLogOnBannedError, GUIKnightRiderType.inactive);
                            return;
                        case (int)ResponseCode.AccountDeletedPendingRemoval:
                            this._GuiInterface.SetMessage(LogCode.accountDeletedPendingRemoval, GUIKnightRiderType.inactive);
                            return;
                        default:
                            this._GuiInterface.SetMessage(LogCode.accountStatusCheckFailed, GUIKnightRiderType.inactive);
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order: the two passwords must match, the password must pass
        /// PasswordValidator, and first and last name must both be non-empty. Each failure shows
        /// its own message and stops before any request is sent.
        /// </summary>
        private void AddNewAccount()
        {
            string strPassword = this._GuiInterface.GetCreatePassword();
            if (strPassword.Equals(this._GuiInterface.GetConfirmedPassword()))
            {
                if (PasswordValidator.Validate(strPassword))
                {
                    string strEmail = this._GuiInterface.GetEmailAddress();
                    string strFirstName = this._GuiInterface.GetFirstName();
                    string strLastName = this._GuiInterface.GetLastName();

                    if (String.IsNullOrEmpty(strFirstName) || String.IsNullOrEmpty(strLastName))
                    {
                        this._GuiInterface.SetMessage(GUIMessageCode.myAccountFirstOrLastNameWrong, GUIKnightRiderType.inactive);
                        return;
                    }

                    this._GuiInterface.SetMessage(GUIMessageCode.accountAddingAccountCreating, GUIKnightRiderType.active);
                    IApiTask<CreateAccountApiResponse> objCreateAccount = ApiTaskFactory.getInstance().CreateCreateAccountApiTask(strEmail, strPassword, strFirstName, strLastName);
                    objCreateAccount.OnApiMsgHandled += objCreateAccount_OnApiMsgHandled;
                    objCreateAccount.sendAsync();
                }
                else
                {
                    this._GuiInterface.SetMessage(LogCode.accountAddingPasswordNotComplex, GUIKnightRiderType.inactive);
                }
            }
            else
            {
                this._GuiInterface.SetMessage(LogCode.accountAddingPasswordsDoNotMatch, GUIKnightRiderType.inactive);
            }
        }

        /// <summary>
        /// After a successful creation the new account is logged on straight away, using
        /// MyFormInfo.AuthMethod. The logon result continues in objLogonApiTask_OnApiMsgHandled and
        /// then handleLogonResponse.
        /// </summary>
        private void objCreateAccount_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CreateAccountApiResponse> e)
        {
            (sender as IApiTask<CreateAccountApiResponse>).OnApiMsgHandled -= new BaseApiTask<CreateAccountApiResponse>.ApiMsgHandledEventHandler(objCreateAccount_OnApiMsgHandled);

            if (e.Response.Success)
            {
                // Storing the create password in _password lets handleLogonResponse and the
                // account-info handler reuse it through their `_password ??` fallbacks. A password
                // already received from the SAML browser is kept.
                _password = _password ?? this._GuiInterface.GetCreatePassword();
                switch (MyFormInfo.AuthMethod)
                {
                    case AuthMethod.basic:
                    case AuthMethod.twofactor:
                        // Basic and two-factor share one call. The two-factor code is read from
                        // the form either way.
                        var ult = ApiTaskFactory.getInstance().CreateLogonApiTask(this._GuiInterface.GetEmailAddress(), _password, this._GuiInterface.GetTwoFactorCode());
                        ult.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler(objLogonApiTask_OnApiMsgHandled);
                        ult.sendAsync();
                        break;
                    case AuthMethod.saml:
                        LogonApiTask objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(this._GuiInterface.GetEmailAddress());
                        objLogonApiTask.AuthenticationIsRequested += objLogonApiTask_AuthenticationIsRequested;
                        objLogonApiTask.OnApiMsgHandled += objLogonApiTask_OnApiMsgHandled;
                        objLogonApiTask.IdpHost = this._idpHost;

                        // The SAML overload with methods is used only after
                        // AuthenticationIsRequested has supplied a non-empty list.
                        if (_authMethods.Any())
                        {
                            objLogonApiTask.sendAsync(this._GuiInterface.GetUsername(), _password, _authMethods) ;
                        }
                        else
                        {
                            objLogonApiTask.sendAsync(this._GuiInterface.GetUsername(), _password);
                        }
                        break;
                }
            }
            else
            {
                // Only the default branch reports the error. Banned and pending-removal accounts
                // just show their messages.
                this._GuiInterface.SetValidationStatus(GUIValidationStatus.invalid);

                switch (e.Response.Status)
                {
                    case (int)ResponseCode.AccountIsBanned:
                        this._GuiInterface.SetMessage(LogCode.accountLogOnBannedError, GUIKnightRiderType.inactive);
                        return;
                    case (int)ResponseCode.AccountDeletedPendingRemoval:
                        this._GuiInterface.SetMessage(LogCode.accountDeletedPendingRemoval, GUIKnightRiderType.inactive);
                        return;
                    default:
                        this._GuiInterface.SetMessage(LogCode.accountAddingUserCouldNotBeCreated, GUIKnightRiderType.inactive);
                        ErrorReportManager.Instance.Report(LogCode.accountAddingAccountAndVaultCouldNotBeCreated, string.Format("Error in create new account and vault{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                        break;
                }
            }

        }

        /// <summary>
        /// Handles two cases. If the account is already stored locally, its client certificate is
        /// opened with a derived key, and the account is then either confirmed through an
        /// account-info request or logged on directly. If it is not stored, a server logon is
        /// started using MyFormInfo.AuthMethod.
        /// </summary>
        private void AddExistingAccount()
        {
            // A password from the SAML browser takes precedence over the one typed in the form.
            string strPassword = _password ?? this._GuiInterface.GetPassword();
            if (PasswordValidator.Validate(strPassword))
            {
                Business.Account objAccount = AccountFactory.getByEmail(this._GuiInterface.GetEmailAddress());
                if (objAccount != null)
                {
                    if (objAccount.LogonStatus == LogonStatus.LoggedOn)
                    {
                        this._GuiInterface.SetMessage(LogCode.accountAlreadyLoggedOnError, GUIKnightRiderType.inactive);
                        return;
                    }

                    // Open the client certificate
                    X509Certificate2 objClientCert = null;
                    try
                    {
                        // Picks the certificate key. SAML accounts use
                        // Business.Account.createSecureHash of the account, with the flag true
                        // only for the ie type. Other accounts use Crypter.ShortMD5 of the entered
                        // password.
                        string key = objAccount.AuthMethod == AuthMethod.saml
                                     ? Business.Account.createSecureHash(objAccount, objAccount.AuthMethod == AuthMethod.saml && objAccount.SamlType == SamlType.ie)
                                     : Crypter.ShortMD5(strPassword);

                        objClientCert = new X509Certificate2(Convert.FromBase64String(objAccount.ClientCertificate), key);
                    }
                    catch (System.Security.Cryptography.CryptographicException) { }
                    catch (Exception ex)
                    {
                        ErrorReportManager.Instance.Report(LogCode.loadCertErrorCouldNotOpenCert, "Exception occurred while trying to open the Client certificate during AddAccountWizard!", ex);
                    }

                    if (objClientCert == null)
                    {
                        this._GuiInterface.SetMessage(LogCode.passwordOrUsernameWrong, GUIKnightRiderType.inactive);
                        return;
                    }

                    this._GuiInterface.SetMessage(GUIMessageCode.pleaseWaitConnectingToIDP, GUIKnightRiderType.active);

                    // The account object receives the password and opened certificate before the
                    // branch, so both paths use them.
                    objAccount.Password = strPassword;
                    objAccount.Certificate = objClientCert;

                    //set pass secure hash
                    if (!objAccount.Confirmed)
                    {
                        IApiTask<GetAccountInfoApiResponse> objGetAccountInfoApiTask;
                        switch (objAccount.AuthMethod)
                        {
                            case AuthMethod.saml:
                                // A stored SAML account without a salt gets a new one, saved on
                                // the account and in _sSalt. Otherwise the stored salt is reused,
                                // so the hash matches what was saved before.
                                if (String.IsNullOrWhiteSpace(objAccount.PwdSalt))//for backward compatibility with old accounts
                                {
                                    objAccount.PwdSalt = _sSalt = Crypter.generateSalt();
                                }
                                else
                                {
                                    _sSalt = objAccount.PwdSalt;
                                }
                                // A direct SAML sign-in on a domain-joined machine hashes the salt
                                // with an empty string instead of a password. Every other SAML
                                // case hashes the salt with the account password.
                                if (objAccount.SamlType == SamlType.direct && CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                                {
                                    objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, false, Business.Account.createSecureHash(objAccount.PwdSalt, ""), objAccount.PwdSalt, objAccount.SamlType);
                                }
                                else
                                {
                                    objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, false, Business.Account.createSecureHash(objAccount.PwdSalt, objAccount.Password), objAccount.PwdSalt, objAccount.SamlType);
                                }
                                break;
                            default:
                                // Non-SAML accounts send no hash and no salt.
                                objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(objAccount.Token, objAccount.Password, objAccount.AuthMethod, false, null, null);
                                break;
                        }

                        objGetAccountInfoApiTask.OnApiMsgHandled += new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(_objGetAccountInfoApiTask_OnApiMsgHandled);
                        objGetAccountInfoApiTask.sendAsync();
                    }
                    else
                    {
                        AccountTask.getInstance().logonAccount(objAccount);
                        AccountTask.getInstance().openNextWindow(objAccount, false);

                        this._GuiInterface.ClearMessage();
                        this._GuiInterface.Close();
                    }

                    // The return keeps the server-logon path below for accounts that are not yet
                    // stored locally.
                    return;
                }

                this._GuiInterface.SetMessage(GUIMessageCode.pleaseWaitConnectingToIDP, GUIKnightRiderType.active);

                switch (MyFormInfo.AuthMethod)
                {
                    case AuthMethod.basic:
                    case AuthMethod.twofactor:
                        // This path sends the typed password, while the SAML branch below sends
                        // strPassword, which may come from the SAML browser.
                        var pLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(this._GuiInterface.GetEmailAddress(), this._GuiInterface.GetPassword(), this._GuiInterface.GetTwoFactorCode());
                        pLogonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler(objLogonApiTask_OnApiMsgHandled);
                        pLogonApiTask.sendAsync();
                        break;
                    case AuthMethod.saml:
                        LogonApiTask objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(this._GuiInterface.GetEmailAddress());
                        objLogonApiTask.AuthenticationIsRequested += objLogonApiTask_AuthenticationIsRequested;
                        objLogonApiTask.OnApiMsgHandled += objLogonApiTask_OnApiMsgHandled;
                        objLogonApiTask.IdpHost = this._idpHost;

                        if (_authMethods.Any())
                        {
                            objLogonApiTask.sendAsync(this._GuiInterface.GetUsername(), strPassword, _authMethods);
                        }
                        else
                        {
                            objLogonApiTask.sendAsync(this._GuiInterface.GetUsername(), strPassword);
                        }
                        break;
                }
            }
            else
            {
                this._GuiInterface.SetMessage(LogCode.accountAddingPasswordNotComplex, GUIKnightRiderType.inactive);
            }
        }

        /// <summary>
        /// When the identity provider offers "form", a browser window handles sign-in and its
        /// static events drive what follows. Otherwise the host and methods are remembered, and the
        /// SAML username field and the step are shown. The user's next continue then sends a logon
        /// that carries them.
        /// </summary>
        private void objLogonApiTask_AuthenticationIsRequested(object sender, Uri host, IEnumerable<string> authMethods)
        {
            if (authMethods.Contains("form"))
            {
                _samlType = SamlType.ie;

                GUIManager.show(new SamlBrowserFormInfo(host));

                // These are static events, so the subscriptions stay until browserClosed or
                // samlResponseReceived removes them.
                SamlBrowserController.samlResponseReceived += SamlBrowserController_samlResponseReceived;
                SamlBrowserController.passwordReceived += SamlBrowserController_passwordReceived;
                SamlBrowserController.browserClosed += SamlBrowserController_browserClosed;
            }
            else
            {
                _idpHost = host;
                _authMethods = authMethods;
                this._GuiInterface.ShowSamlUsername(true);
                this._GuiInterface.SetAccountStatus(this._objAccountStatus);
            }
        }

        /// <summary>
        /// Closing the browser without a response counts as a cancellation. The handlers are
        /// detached so a later browser session starts clean.
        /// </summary>
        private void SamlBrowserController_browserClosed()
        {
            SamlBrowserController.samlResponseReceived -= SamlBrowserController_samlResponseReceived;
            SamlBrowserController.passwordReceived -= SamlBrowserController_passwordReceived;
            SamlBrowserController.browserClosed -= SamlBrowserController_browserClosed;

            _GuiInterface.SetMessage(LogCode.samlCanceledMessage, GUIKnightRiderType.inactive);
        }

        /// <summary>
        /// Only records the password. handleLogonResponse and the account-info handler pick it up
        /// through their `_password ??` fallbacks.
        /// </summary>
        private void SamlBrowserController_passwordReceived(string password)
        {
            _password = password;
        }

        /// <summary>
        /// Detaches all three browser handlers, then wraps the raw SAML response in a
        /// LogonApiResponse so it follows the same path as a server logon.
        /// </summary>
        private void SamlBrowserController_samlResponseReceived(string pSamlResponse)
        {
            SamlBrowserController.samlResponseReceived -= SamlBrowserController_samlResponseReceived;
            SamlBrowserController.passwordReceived -= SamlBrowserController_passwordReceived;
            SamlBrowserController.browserClosed -= SamlBrowserController_browserClosed;

            handleLogonResponse(new LogonApiResponse(pSamlResponse));
        }

        /// <summary>
        /// On success the token is kept and account info is requested with the fourth argument set
        /// to true. For SAML a new salt is generated, and the hash covers either an empty string
        /// (direct sign-in on a domain-joined machine) or the password. On failure, known status
        /// codes map to specific messages, and anything else shows the server's own status and
        /// text.
        /// </summary>
        private void handleLogonResponse(LogonApiResponse resp)
        {
            if (resp.Success)
            {
                this._token = resp.Token;
                this._GuiInterface.SetMessage(GUIMessageCode.accountAddingAccountCreating, GUIKnightRiderType.active);

                IApiTask<GetAccountInfoApiResponse> objGetAccountInfoApiTask;
                if (this._authmethod == AuthMethod.saml)
                {
                    // Every successful SAML logon overwrites _sSalt. The account-info handler then
                    // builds the account with this newest salt.
                    this._sSalt = Crypter.generateSalt();

                    if (_samlType == SamlType.direct && CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                    {
                        objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(resp.Token, _password ?? this._GuiInterface.GetPassword(), this._authmethod, true, Business.Account.createSecureHash(this._sSalt, ""), this._sSalt, _samlType);
                    }
                    else
                    {
                        objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(resp.Token, _password ?? this._GuiInterface.GetPassword(), this._authmethod, true, Business.Account.createSecureHash(this._sSalt, _password ?? this._GuiInterface.GetPassword()), this._sSalt, _samlType);
                    }
                }
                else
                {
                    objGetAccountInfoApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(resp.Token, _password ?? this._GuiInterface.GetPassword(), this._authmethod, true, null, null);
                }

                objGetAccountInfoApiTask.OnApiMsgHandled += new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(_objGetAccountInfoApiTask_OnApiMsgHandled);
                objGetAccountInfoApiTask.sendAsync();
            }
            else
            {
                switch (resp.Status)
                {
                    case (int)ResponseCode.WrongPasswordOrUsername:
                        // A wrong password or username on this path is shown as a cancelled SAML
                        // sign-in.
                        _GuiInterface.SetMessage(LogCode.samlCanceledMessage, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.AccountIsBanned:
                        _GuiInterface.SetMessage(LogCode.accountLogOnBannedError, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.AccountDeletedPendingRemoval:
                        _GuiInterface.SetMessage(LogCode.accountDeletedPendingRemoval, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.CertificateOrPrivateKeyNotValid:
                        _GuiInterface.SetMessage(LogCode.certOrKeyInvalid, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.AuthenticationFailed:
                        _GuiInterface.SetMessage(LogCode.passwordOrUsernameWrong, GUIKnightRiderType.inactive);
                        break;
                    default:
                        _GuiInterface.SetMessage(resp.Status, GUIKnightRiderType.inactive, resp.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Detaches from the task that fired. SAML logon tasks also had AuthenticationIsRequested
        /// attached, so that is removed too before the response is processed.
        /// </summary>
        private void objLogonApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<LogonApiResponse> e)
        {
            (sender as IApiTask<LogonApiResponse>).OnApiMsgHandled -= new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler(objLogonApiTask_OnApiMsgHandled);
            if (MyFormInfo.AuthMethod == AuthMethod.saml)
            {
                ((LogonApiTask)sender).AuthenticationIsRequested -= objLogonApiTask_AuthenticationIsRequested;
            }
            handleLogonResponse(e.Response);
        }

        /// <summary>
        /// On success the wizard adopts the email returned by the server, and an account is reused
        /// when one is stored under that email or created from the response XML. The token and any
        /// method-specific stored password are added, the account is saved, and the file-server
        /// list is requested. An exception at any step is reported and shown as a failed add.
        /// </summary>
        private void _objGetAccountInfoApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            ((GetAccountInfoApiTask)sender).OnApiMsgHandled -= new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(_objGetAccountInfoApiTask_OnApiMsgHandled);

            if (e.Response.Success)
            {
                try
                {
                    // The file-servers handler looks the account up by GetEmailAddress, so the
                    // form is given the server's email before that request is made.
                    this.MyGui.SetEmailAddress(e.Response.Email);

                    Business.Account objAccount = AccountFactory.getByEmail(e.Response.Email);
                    if(objAccount == null)
                    {
                        // New accounts are always created as direct. For SAML the actual type is
                        // written over it a few lines below.
                        objAccount = AccountFactory.createFromApiXml(e.Response.ResponseXml, _password ?? this._GuiInterface.GetPassword(), _sSalt, _authmethod, SamlType.direct);
                    }
                    objAccount.Token = this._token;

                    if (_authmethod == AuthMethod.basic)
                    {
                        // A basic-auth password is kept only when the account allows remembering
                        // it.
                        if (objAccount.AllowRememberPassword)
                        {
                            objAccount.StoredPwdEnc = objAccount.Password;
                        }
                    }
                    else if (_authmethod == AuthMethod.saml)
                    {
                        objAccount.SamlType = _samlType;
                        // The SAML username is the typed username, or the email when that field is
                        // blank or whitespace.
                        if (!string.IsNullOrWhiteSpace(_GuiInterface.GetUsername()))
                        {
                            objAccount.SamlUsername = _GuiInterface.GetUsername();
                        }else
                        {
                            objAccount.SamlUsername = _GuiInterface.GetEmailAddress();
                        }

                        // Only browser-based SAML sign-ins store the password that came from the
                        // browser.
                        if (_samlType == SamlType.ie)
                        {
                            objAccount.StoredPwdEnc = _password;
                        }
                    }

                    // The account is saved before the file-server request, because that handler
                    // reads it back through AccountFactory.getByEmail.
                    AccountFactory.Update(objAccount);

                    IApiTask<GetFileserversApiResponse> objGetFileServersApiTask = ApiTaskFactory.getInstance().CreateGetFileserversApiTask(objAccount);
                    objGetFileServersApiTask.OnApiMsgHandled += objGetFileServersApiTask_OnApiMsgHandled;
                    objGetFileServersApiTask.sendAsync();
                }
                catch (Exception ex)
                {
                    this._GuiInterface.SetMessage(LogCode.addexistingaccountAccountAddingFailed, GUIKnightRiderType.inactive);
                    ErrorReportManager.Instance.Report(LogCode.addexistingaccountAccountAddingFailed, "Failed to add existing account.", ex);
                }
            }
            else
            {
                // Failures share the mapping used by the file-servers handler. Only
                // WrongPasswordOrUsername also clears the password field.
                switch (e.Response.Status)
                {
                    case (int)ResponseCode.AccountIsBanned:
                        this._GuiInterface.SetMessage(LogCode.accountLogOnBannedError, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.AccountDeletedPendingRemoval:
                        this._GuiInterface.SetMessage(LogCode.accountDeletedPendingRemoval, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.WrongPasswordOrUsername:
                        this._GuiInterface.SetMessage(LogCode.accountAddingPasswordNotComplex, GUIKnightRiderType.inactive);
                        this._GuiInterface.SetPassword(string.Empty);
                        break;
                    default:
                        this._GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.inactive, e.Response.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// For each file-server node, the handler finds the workspace by its Name text or creates
        /// it, then builds an ACL linking the account to it. For encrypted workspaces, the
        /// workspace key is copied from the logged-on account with the highest permissions. It then
        /// saves replicas, workspaces and ACLs, and logs the account on. The wizard closes later,
        /// in the logged-on event handler.
        /// </summary>
        private void objGetFileServersApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserversApiResponse> e)
        {
            (sender as IApiTask<GetFileserversApiResponse>).OnApiMsgHandled -= new BaseApiTask<GetFileserversApiResponse>.ApiMsgHandledEventHandler(objGetFileServersApiTask_OnApiMsgHandled);

            if (e.Response.Success)
            {
                try
                {
                    Business.Account objAccount = AccountFactory.getByEmail(this._GuiInterface.GetEmailAddress());

                    XmlNodeList objXmlNodeList = e.Response.FileserversXmlNodes;
                    List<Business.Workspace> workspacesToUpdate = new List<Business.Workspace>();
                    List<Acl> aclsToUpdate = new List<Acl>();

                    foreach (XmlNode objNode in objXmlNodeList)
                    {
                        // A node without a Name child throws here. The outer catch then stops the
                        // whole batch before anything is saved.
                        Business.Workspace objWorkspace = WorkspaceFactory.getByName(objNode.SelectSingleNode("Name").InnerText);
                        if (objWorkspace == null)
                        {
                            objWorkspace = WorkspaceFactory.createFromApiXml(objNode);
                            // Only newly created workspaces are queued for saving. Existing ones
                            // still receive an ACL for this account.
                            workspacesToUpdate.Add(objWorkspace);
                        }
                        Business.Acl objAcl = AclFactory.Create();
                        objAcl.AccountID = objAccount.ID;
                        objAcl.WorkspaceID = objWorkspace.ID;
                        // ACLs start as Updated. They switch to NotUpdated only when a key was
                        // copied from another account.
                        objAcl.Status = AclState.Updated;
                        if (objWorkspace.Status == DriveState.Encrypted)
                        {
                            // Try to get an Account with the highest logged on Permissions for this Workspace, to copy the Key for
                            Business.Account objAccountWithPermissions = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
                            if (objAccountWithPermissions != null)
                            {
                                Business.Acl objAclFromOtherAccount = AclFactory.getByAccountAndWorkspace(objAccountWithPermissions, objWorkspace);
                                objAcl.WorkspaceKey = objAclFromOtherAccount.WorkspaceKey;
                                objAcl.Status = AclState.NotUpdated;
                            }
                            else
                            {
                                ErrorReportManager.Instance.Report(LogCode.addExistingAccountGetPermsError, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + objWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
                            }
                        }
                        aclsToUpdate.Add(objAcl);

                        try
                        {
                            // One permissions request is sent per workspace, and no response
                            // handler is attached. Exceptions from creating or sending it are
                            // swallowed, so one failure does not stop the loop.
                            ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(objAccount, objWorkspace).sendAsync();
                        }
                        catch 
                        {
                        }
                    }

                    List<Business.LocalReplica> lrepsToUpdate = new List<Business.LocalReplica>();
                    // Local replicas are looked up only for the workspaces created in the loop
                    // above.
                    for (int i = 0; i < workspacesToUpdate.Count; i++)
                    {
                        lrepsToUpdate.Add(LocalReplicaFactory.getByWorkspace(workspacesToUpdate[i]));
                    }
                    // Saves in a fixed order: replicas, then workspaces, then ACLs.
                    LocalReplicaFactory.Update(lrepsToUpdate);
                    WorkspaceFactory.Update(workspacesToUpdate);
                    AclFactory.Update(aclsToUpdate);

                    // The handler is attached before logonAccount runs, so a logged-on event
                    // raised during that call is not missed.
                    AccountTask.getInstance().AccountLoggedOnEvent += new AccountLogedOn(AddAccountWizardController_AccountLogedOnEvent);
                    AccountTask.getInstance().logonAccount(objAccount);
                }
                catch (Exception ex)
                {
                    this._GuiInterface.SetMessage(LogCode.addexistingaccountAccountAddingFailed, GUIKnightRiderType.inactive);
                    ErrorReportManager.Instance.Report(LogCode.addexistingaccountAccountAddingFailed, "Failed to add existing account.", ex);
                }
            }
            else
            {
                switch (e.Response.Status)
                {
                    case (int)ResponseCode.AccountIsBanned:
                        this._GuiInterface.SetMessage(LogCode.accountLogOnBannedError, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.AccountDeletedPendingRemoval:
                        this._GuiInterface.SetMessage(LogCode.accountDeletedPendingRemoval, GUIKnightRiderType.inactive);
                        break;
                    case (int)ResponseCode.WrongPasswordOrUsername:
                        this._GuiInterface.SetMessage(LogCode.accountAddingPasswordNotComplex, GUIKnightRiderType.inactive);
                        this._GuiInterface.SetPassword(string.Empty);
                        break;
                    default:
                        this._GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.inactive, e.Response.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs once, because it detaches itself first. It opens the next window for the email
        /// carried by the event and closes the wizard. Closing raises closed, which detaches the
        /// form handlers.
        /// </summary>
        private void AddAccountWizardController_AccountLogedOnEvent(String accountEmail)
        {
            AccountTask.getInstance().AccountLoggedOnEvent -= new AccountLogedOn(AddAccountWizardController_AccountLogedOnEvent);
            AccountTask.getInstance().openNextWindow(accountEmail, false);

            this._GuiInterface.ClearMessage();
            this._GuiInterface.Close();
        }
    }
}
