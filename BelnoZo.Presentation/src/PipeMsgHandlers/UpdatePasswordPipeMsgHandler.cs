/*
 * Handles a password-changed pipe message by testing the stored credentials: it clears the
 * account's token and sends an asynchronous logon. Only if that logon fails does the callback
 * store the certificate from the message, drop the stored encrypted password, save the account and
 * pass it to the invalid-credentials handling. An unknown account is ignored.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.API;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdatePasswordPipeMsgHandler : BasePipeMsgHandler
    {
        private UpdatePasswordPipeMsg _objPipeMsg = null;

        public UpdatePasswordPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (UpdatePasswordPipeMsg)PipeMsg;
                
                Account objAccount = AccountFactory.getInstance().getByServerUserName(_objPipeMsg.AccountName);

                // No report is made when the named account is not found.
                if (objAccount!= null)
                {
                    // Check password by logging on again
                    objAccount.Token = string.Empty;

                    BaseApiTask<LogonApiResponse> task = ApiTaskFactory.getInstance().CreateLogonApiTask(objAccount);

                    // The callback captures objAccount and the _objPipeMsg field, which it reads
                    // when the response arrives rather than during ProcessMessage.
                    task.OnApiMsgHandled += delegate (object s, ApiMsgHandledEventArgs<LogonApiResponse> e)
                    {
                        // A successful logon leaves the account untouched.
                        if (!e.Response.Success)
                        {
                            // Update client certificate because we received is from the client side!
                            objAccount.ClientCertificate = _objPipeMsg.SSLTunnelCertificate;

                            if (objAccount.StoredPwdEnc != null)
                            {
                                // NULL'ing the pwd here to be sure!
                                // This will force a new logon in the client, see AccountTask.handleInvalidCredentials
                                objAccount.StoredPwdEnc = null;
                            }

                            // Saved before handleInvalidCredentials runs, so the new certificate
                            // and cleared password are persisted first.
                            AccountFactory.getInstance().Update(objAccount);
                            AccountTask.getInstance().handleInvalidCredentials(objAccount);

                        }
                    };

                    // The handler is attached before the send starts.
                    task.sendAsync();
                }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the UpdatePasswordPipeMsgHandler.", ex);
            }
        }
    }
}
