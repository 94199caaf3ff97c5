/*
 * Builds and sends logon requests to the controller API in two ways: a direct request carrying an
 * email or server username with a password and an optional two-factor code, or a SAML logon run
 * through a SamlConnector. Only the email-only constructor sets _useSaml, and every sendAsync
 * overload except the SAML-response one checks it. On the SAML path a doSamlLogon overload moves
 * onto the web-request thread, builds a fresh connector and connects it to the URL built from the
 * arguments. The connector's completion event is moved to the main thread, turned into a
 * LogonApiResponse and given to handle. runHandler then stores the token on the local account or
 * raises OnInvalidLogon.
 */
using LogCode = ErrorHandling.LogCode;
using ErrorHandling;
using Logging;
using DaldeNor;
using BelnoZo.Business.Saml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Threading;
using BelnoZo.Business;
using static BelnoZo.Business.Settings;

namespace BelnoZo.Business.API
{
    public class LogonApiTask : BaseCtrllerApiTask<LogonApiResponse>
    {
        /// <summary>
        /// True only when built by the email-only constructor; it decides whether sendAsync goes
        /// through the SamlConnector or through the plain base request.
        /// </summary>
        private bool _useSaml;
        /// <summary>
        /// Replaced by prepareSamlLogon on every SAML attempt; the completion handler unsubscribes
        /// both events from it.
        /// </summary>
        private SamlConnector _objConnector;
        /// <summary>
        /// Thread switcher that SAML connects run on; only the SAML constructor assigns it, and
        /// that constructor is also the only one that makes the doSamlLogon paths reachable.
        /// </summary>
        private ThreadSynchronizer _objWebRequestSwitcher;
        /// <summary>
        /// Copied into every Credential that the credential-taking doSamlLogon overloads build; it
        /// is passed through unchanged, even when it is null.
        /// </summary>
        private Uri _idpHost;
        public Uri IdpHost { get { return _idpHost; } set { _idpHost = value; } }

        /// <summary>
        /// Keys read back by the log lines and by runHandler to tell which account a call is for.
        /// The log lines prefer Email when both keys are present, while runHandler prefers
        /// Username.
        /// </summary>
        private const string USERNAMETAG = "Username", EMAILTAG = "Email";
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LogonApiTask));

        /// <summary>
        /// Sets the task name and the client OS. Any platform other than Win32NT, Linux included,
        /// is reported as Mac OSX.
        /// </summary>
        public LogonApiTask()
        {
            StringArguments["Task"] = "Logon";
            StringArguments["LocationOS"] = (Environment.OSVersion.Platform == PlatformID.Win32NT) ? "Windows" : "Mac OSX";
            StringArguments["LocationOSVersion"] = Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// Direct logon by email. A null, empty or whitespace two-factor code leaves the
        /// TwoFactorCode argument out.
        /// </summary>
        public LogonApiTask(string pEmail, string pPassword, string pTwoFactorCode= null)
            : this()
        {
            StringArguments[EMAILTAG] = pEmail;
            StringArguments["Password"] = pPassword;
            if (!String.IsNullOrWhiteSpace(pTwoFactorCode)){
                StringArguments["TwoFactorCode"] = pTwoFactorCode;
            }
            log.Debug("Create logon call for account " + pEmail);
        }

        /// <summary>
        /// Sends the account's server username under Username rather than its email, so runHandler
        /// later finds the account by server username.
        /// </summary>
        public LogonApiTask(Account account, string pPassword, string pTwoFactorCode = null)
            : this()
        {
            StringArguments[USERNAMETAG] = account.ServerUserName;
            StringArguments["Password"] = pPassword;
            if (!String.IsNullOrWhiteSpace(pTwoFactorCode))
            {
                StringArguments["TwoFactorCode"] = pTwoFactorCode;
            }
            log.Debug("Create logon call for account " + account.Email);
        }

		/// <summary>
		/// SAML logon. This constructor does not chain to the parameterless one, so the LocationOS
		/// arguments are absent and LocationType, LocationID and ClientVersion are sent instead. It
		/// also takes the next web-request switcher, which every later connect uses.
		/// </summary>
		public LogonApiTask(string pEmail)
        {
            StringArguments["Task"] = "Logon";
            StringArguments["AuthMethod"] = "Saml";
            StringArguments[EMAILTAG] = pEmail;
            StringArguments["LocationType"] = "Desktop";
            StringArguments["LocationID"] = LocationID.ToString();
            StringArguments["ClientVersion"] = ClientVersion.ToString();
            _objWebRequestSwitcher = ThreadSwitcherFactory.NextWebRequestSwitcher;
            _useSaml = true;
            log.Debug("Create Saml logon call for account " + pEmail);
        }

		/// <summary>
		/// Builds the same query as the SAML constructor plus ForceAuth, written as the bool's text
		/// ("True" or "False"), with no array arguments. Being static, it needs no task instance.
		/// </summary>
		public static string samlAuhtUrl(string email, bool pForceAuth = false)
        {
			return buildUrl(new Dictionary<string, string> {
                { "Task", "Logon" },
                { "AuthMethod", "Saml" },
                { EMAILTAG, email },
                { "LocationType", "Desktop" },
                { "LocationID", LocationID.ToString() },
                { "ClientVersion", ClientVersion.ToString() },
                { "ForceAuth", pForceAuth.ToString() }
            }, new Dictionary<string, List<string>>());
        }

        /// <summary>
        /// With SAML, each name in authmethod becomes one Credential sharing the username, password
        /// and IdpHost. Without SAML these values are ignored and only the arguments set at
        /// construction are sent.
        /// </summary>
        public void sendAsync(string pUsername, string pPassword, IEnumerable<string> authmethod)
        {
            if (_useSaml)
            {
                doSamlLogon(pUsername, pPassword, authmethod);
                return;
            }

            base.sendAsync();
        }

        /// <summary>
        /// Same as the overload above, but with NTLM and Basic as the fixed pair of methods, in
        /// that order.
        /// </summary>
        public void sendAsync(string pUsername, string pPassword)
        {
            if (_useSaml)
            {
                doSamlLogon(pUsername, pPassword);
                return;
            }

            base.sendAsync();
        }
        
        /// <summary>
        /// Adds the SAML response to the arguments and always sends through the base request, even
        /// on a SAML task, so no connector is involved.
        /// </summary>
        public void sendAsync(string pSamlResponse)
        {
            StringArguments["SAMLResponse"] = pSamlResponse;
            base.sendAsync();
        }

        /// <summary>
        /// The log line reads Email when it is present and Username otherwise, so one of the two
        /// keys is expected to be set before sending.
        /// </summary>
        public override void sendAsync()
        {
            log.Debug("SendingLogonCall to " + ApiUrl + " for account " + ((StringArguments.ContainsKey(EMAILTAG)) ? StringArguments[EMAILTAG] : StringArguments[USERNAMETAG]));
            if (_useSaml)
            {
                doSamlLogon();
                return;
            }

            base.sendAsync();
        }

        /// <summary>
        /// Every doSamlLogon overload first checks the web-request switcher. When called from
        /// another thread it queues the same call with the same arguments there and returns, so the
        /// connector is built and used only on that thread.
        /// </summary>
        private void doSamlLogon(string pSamlRequest)
        {
            var runner = new TypeSafeAsyncThreadSwitcher<string>(_objWebRequestSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(doSamlLogon, pSamlRequest); return; }

            prepareSamlLogon();
            _objConnector.Connect(new Uri(buildUrl(StringArguments, ArrayArguments)));
        }

        private void doSamlLogon(string pUsername, string pPassword, IEnumerable<string> authmethod)
        {
            var runner = new TypeSafeAsyncThreadSwitcher<string, string, IEnumerable<string>>(_objWebRequestSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(doSamlLogon, pUsername, pPassword, authmethod); return; }

            prepareSamlLogon();
            _objConnector.Connect(new Uri(buildUrl(StringArguments, ArrayArguments)), authmethod.Select(auth => new Credential() { IDPUri = _idpHost, AuthMethod = auth, Username = pUsername, Password = pPassword }).ToArray());
        }

        private void doSamlLogon(string pUsername, string pPassword)
        {
            var runner = new TypeSafeAsyncThreadSwitcher<string, string>(_objWebRequestSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(doSamlLogon, pUsername, pPassword); return; }

            prepareSamlLogon();
            _objConnector.Connect(new Uri(buildUrl(StringArguments, ArrayArguments)), new Credential[] {
                new Credential() { IDPUri = _idpHost, AuthMethod = "NTLM", Username = pUsername, Password = pPassword },
                new Credential() { IDPUri = _idpHost, AuthMethod = "Basic", Username = pUsername, Password = pPassword }
            });
        }

        private void doSamlLogon()
        {
            var runner = new TypeSafeAsyncThreadSwitcher(_objWebRequestSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(doSamlLogon); return; }

            prepareSamlLogon();
            _objConnector.Connect(new Uri(buildUrl(StringArguments, ArrayArguments)));
        }

        /// <summary>
        /// Appends each argument to ControllerApiUrl with an ampersand, then turns the ampersand
        /// right after the base URL into a question mark. For example, Task=Logon plus Emails [a,
        /// b] gives base?Task=Logon&amp;Emails[]=a&amp;Emails[]=b. Array keys get [] appended
        /// unless they already end in it. String values are encoded with WebUtility.UrlEncode and
        /// array values with HttpUtility.UrlEncode.
        /// </summary>
        private static string buildUrl(Dictionary<string, string> pStringArguments, Dictionary<string, List<string>> pArrayArguments)
        {
            StringBuilder objSb = new StringBuilder(ControllerApiUrl);

            if (pStringArguments != null)
            {
                foreach (string str in pStringArguments.Keys)
                {
                    objSb.Append("&");
                    objSb.Append(str);
                    objSb.Append("=");
                    objSb.Append(WebUtility.UrlEncode(pStringArguments[str]));
                }
            }

            if (pArrayArguments != null)
            {
                foreach (string str in pArrayArguments.Keys)
                {
                    string name = str;
                    if (!name.EndsWith("[]")) name += "[]";

                    foreach (string value in pArrayArguments[str])
                    {
                        objSb.Append("&");
                        objSb.Append(name);
                        objSb.Append("=");
                        objSb.Append(HttpUtility.UrlEncode(value));
                    }
                }
            }

            // With no arguments there is no ampersand to replace, so the result is just
            // ControllerApiUrl.
            objSb.Replace(ControllerApiUrl + "&", ControllerApiUrl + "?");
            return objSb.ToString();
        }


        /// <summary>
        /// Looks up the account registered under the Email argument and stores it, or null, in
        /// _objAccount. A found account's cookie container is reused, so cookies from earlier
        /// logons are sent again; an unknown email gets an empty container. A new connector is
        /// created and both events are subscribed on every call.
        /// </summary>
        private void prepareSamlLogon()
        {
            _objAccount = AccountFactory.getInstance().getByEmail(StringArguments[EMAILTAG]);
            CookieContainer objCookieContainer;
            if (_objAccount != null)
                objCookieContainer = _objAccount.WebCookieContainer;
            else
                objCookieContainer = new CookieContainer();

            _objConnector = new SamlConnector(objCookieContainer);
            _objConnector.AuthenticationIsRequested += _objConnector_AuthenticationIsRequested;
            _objConnector.SamlAuthenticationWasCompleted += _objConnector_SamlAuthenticationWasCompleted;
        }

        /// <summary>
        /// Runs on the main switcher. A web or socket exception whose inner exception is an
        /// AuthenticationException gives a certificate error, and any other web or socket exception
        /// gives a connection error. Any other exception, or null or empty XML, is parsed if
        /// non-blank XML is present and otherwise gives a server error. Non-empty XML with no
        /// exception is parsed directly. Errors while building or handling the response are
        /// reported, not rethrown.
        /// </summary>
        private void _objConnector_SamlAuthenticationWasCompleted(string pResponseXml, Exception pEx)
        {
            var runner = new TypeSafeAsyncThreadSwitcher<string, Exception>(ThreadSwitcherFactory.MainSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(_objConnector_SamlAuthenticationWasCompleted, pResponseXml, pEx); return; }

            // Both handlers are removed first, so later events from this connector no longer reach
            // this task.
            _objConnector.AuthenticationIsRequested -= _objConnector_AuthenticationIsRequested;
            _objConnector.SamlAuthenticationWasCompleted -= _objConnector_SamlAuthenticationWasCompleted;

            BaseApiResponse objResponse = null;
            if (pEx != null || String.IsNullOrEmpty(pResponseXml))
            {
                if (pEx != null && (pEx is WebException || pEx is System.Net.Sockets.SocketException))
                {
                    if ((pEx.InnerException != null) && (pEx.InnerException is System.Security.Authentication.AuthenticationException))
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_ConnectionCertificate, String.Format("A Web/Socket Exception occurred while sending API Request to {0}.{1}The server certificate is not trusted by this computer.", ControllerApiUrl, Environment.NewLine), pEx);
                        objResponse = ApiMsgResponseFactory.CreateInstance(typeof(LogonApiResponse), (int)LogCode.ERR_API_ConnectionCertificate, "The server certificate is not trusted by this computer.");
                    }
                    else
                    {
                        log.Error(String.Format("A Web/Socket Exception occurred while sending API Request to {0}.{1}An error occurred on the server, or it was unreachable.", ControllerApiUrl, Environment.NewLine), pEx);
                        objResponse = ApiMsgResponseFactory.CreateInstance(typeof(LogonApiResponse), (int)LogCode.ERR_API_Connection, "The server is unreachable, or a server error has occurred. Please check your internet connection, and try again later.");
                    }
                    // A service status check starts after network failures, after the
                    // blank-response case and after every direct parse, but not when a non-network
                    // exception arrives together with non-blank XML.
                    ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(ControllerApiUrl).sendAsync();

                }
                else
                {
                    // Here there is either a non-network exception or null or empty XML. Non-blank
                    // XML is still parsed even though an exception came with it.
                    if (!String.IsNullOrWhiteSpace(pResponseXml))
                    {
                        objResponse = ApiMsgResponseFactory.CreateFromXml(typeof(LogonApiResponse), pResponseXml);
                    }
                    else
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_ServerError, "Error occurred while sending API Request. Response XML: " + pResponseXml, pEx);
                        objResponse = ApiMsgResponseFactory.CreateInstance(typeof(LogonApiResponse), (int)LogCode.ERR_API_ServerError, "An unknown error has occurred while sending data to the server. Please try again later.");
                        ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(ControllerApiUrl).sendAsync();
                    }
                }

                try
                {
                    handle(objResponse, ControllerApiUrl);
                }
                catch (Exception exStr)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_Handling, "Error occurred when handling Bad ApiResponse. XML: " + pResponseXml, exStr);
                }
            }
            else
            {
                try
                {
                    // If the XML fails to parse, the error is reported with the handling errors
                    // and handle is not called.
                    objResponse = ApiMsgResponseFactory.CreateFromXml(typeof(LogonApiResponse), pResponseXml);
                    handle(objResponse, ControllerApiUrl);
                }
                catch (Exception exStr)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_Handling, "Error occurred when creating/handling Api Response.", exStr);
                }

                ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(ControllerApiUrl).sendAsync();
            }

        }

        /// <summary>
        /// Re-raises the connector's request for credentials to AuthenticationIsRequested
        /// subscribers on the main switcher, with the same sender, host and method names. With no
        /// subscribers nothing happens.
        /// </summary>
        private void _objConnector_AuthenticationIsRequested(object sender, Uri host, IEnumerable<string> authMethods)
        {
            var runner = new TypeSafeAsyncThreadSwitcher<object, Uri, IEnumerable<string>>(ThreadSwitcherFactory.MainSwitcher);
            if (runner.SwitchRequired) { runner.runAsync(_objConnector_AuthenticationIsRequested, sender, host, authMethods); return; }

            AuthenticationIsRequested?.Invoke(sender, host, authMethods);
        }

        public event AuthenticationRequested AuthenticationIsRequested;

        /// <summary>
        /// Finds the local account by Username when that key was sent, otherwise by Email. A
        /// success stores the new token on that account, if one exists. An incorrect-logon status
        /// raises OnInvalidLogon only for an account currently LoggedOn, so a failed first logon
        /// raises nothing. Any other status is only logged.
        /// </summary>
        public override void runHandler(LogonApiResponse pResponse)
        {
            Account localAccount = null;
            if (StringArguments.ContainsKey(USERNAMETAG))
            {
                localAccount = AccountFactory.getInstance().getByServerUserName(StringArguments[USERNAMETAG]);
            }
            else if (StringArguments.ContainsKey(EMAILTAG))
            {
                localAccount = AccountFactory.getInstance().getByEmail(StringArguments[EMAILTAG]);
            }
            if (pResponse.Success)
            {
                log.Debug("Received new token from the server for account " + ((StringArguments.ContainsKey(EMAILTAG)) ? StringArguments[EMAILTAG] : StringArguments[USERNAMETAG]) + ".");
				if (localAccount != null)
                {
                    localAccount.Token = pResponse.Token;
                }
            }
            else if (pResponse.Status == (int)LogCode.ERR_LOGON_IncorrectLogonDetails)
            {
                log.Debug("Invalid logon for account " + ((StringArguments.ContainsKey(EMAILTAG)) ? StringArguments[EMAILTAG] : StringArguments[USERNAMETAG]) + ", will push message to UI.");
				if (localAccount != null && localAccount.LogonStatus == LogonStatus.LoggedOn)
				{
					OnInvalidLogon?.Invoke(this, new InvalidLogonEventArgs()
					{
						Email = localAccount.Email
					});
				}
            }
            else
            {
                log.Debug(String.Format("Logon failed for account {0}. Status {1}", ((StringArguments.ContainsKey(EMAILTAG)) ? StringArguments[EMAILTAG] : StringArguments[USERNAMETAG]), pResponse.Status));
            }
        }

        public delegate void InvalidLogonEventArgsEventHandler(object sender, InvalidLogonEventArgs e);
        /// <summary>
        /// Static, so subscribers hear invalid logons from every LogonApiTask instance.
        /// </summary>
        public static event InvalidLogonEventArgsEventHandler OnInvalidLogon;

    }
}
