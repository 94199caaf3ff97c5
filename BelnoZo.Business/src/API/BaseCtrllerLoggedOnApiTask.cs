/*
 * Controller tasks that need a logged-on account send its token as the "Token" argument. When
 * sendAsync finds no token, it first runs a logon task and sends from that task's completion
 * handler. When a response reports an invalid token, handle runs one logon and resends, with
 * _blnTokenRenewed allowing a single retry per task instance. ADFS accounts log on with the SAML
 * username and password, other accounts with the plain logon send.
 */
using Accounts;
using System;

namespace BelnoZo.Business.API
{
    public abstract class BaseCtrllerLoggedOnApiTask<T> : BaseCtrllerApiTask<T> where T : BaseApiResponse
    {
        public BaseCtrllerLoggedOnApiTask(Account pAccount)
        {
            setAccount(pAccount);
            // Reading Account throws when the account is null, so constructing with a null account
            // fails here.
            StringArguments["Token"] = Account.Token;
        }

        /// <summary>
        /// Set once the retry starts and never cleared, so a second InvalidToken on the same
        /// instance goes to the normal handling.
        /// </summary>
        private bool _blnTokenRenewed;

        public Account Account
        {
            get
            {
                if (_objAccount == null)
                {
                    throw new Exception("Account cannot be null");
                }
                return _objAccount;
            }
        }

        public override void sendAsync()
        {
            if (!StringArguments.ContainsKey("Token") || String.IsNullOrEmpty(StringArguments["Token"]))
            {
                // Need to get a token, to do this we need the Logon Task
                
                IApiTask<LogonApiResponse> objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(Account);
                objLogonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        this.StringArguments["Token"] = this.Account.Token;
                    }
                    // The send goes ahead whether or not the logon succeeded; after a failed logon
                    // the token stays empty and the server's answer comes back through handle.
                    base.sendAsync();
                });


                if (Account.AuthMethod == AuthMethod.ADFS)
                {
                    (objLogonApiTask as LogonApiTask).sendAsync(Account.SamlUsername, Account.Password);
                }
                else
                {
                    objLogonApiTask.sendAsync();
                }

            }            
            else
            {
                base.sendAsync();
            }
            
        }

        public override void handle(BaseApiResponse pResponse, string pResponseUrl)
        {
            // Only a failed response with status InvalidToken on the first attempt starts a logon;
            // every other response goes straight to base.handle.
            if (!pResponse.Success && pResponse.Status == (int)ResultCode.InvalidToken && !_blnTokenRenewed)
            {
                _blnTokenRenewed = true;
             
                // This is a request that requires a token but we seem to have used an invalid one. Request a new token and then try again.
                LogonApiTask objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(Account);
                objLogonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        this.StringArguments["Token"] = this.Account.Token;
                        // The resend comes back through handle; a token rejected again goes to
                        // the normal handling.
                        this.sendAsync();
                    }
                    else
                    {
                        // The original response takes the logon's message and status, so
                        // OnApiMsgHandled subscribers see why the logon failed instead of the
                        // token error.
                        pResponse.Message = e.Response.Message;
                        pResponse.Status = e.Response.Status;
                        base.handle(pResponse, pResponseUrl);
                    }
                });
                if (_objAccount.AuthMethod == AuthMethod.ADFS)
                {
                    objLogonApiTask.sendAsync(Account.SamlUsername, Account.Password);
                }
                else
                {
                    objLogonApiTask.sendAsync();
                }
                // Returning skips base.handle, so runHandler and OnApiMsgHandled run only after
                // the resend or the failed logon.
                return;
            }

            base.handle(pResponse, pResponseUrl);
        } 
    }
}
