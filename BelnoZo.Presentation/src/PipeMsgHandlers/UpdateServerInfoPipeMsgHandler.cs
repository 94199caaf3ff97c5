/*
 * Handles a message that updates an account's server details. It changes only the fields for which
 * the message carries a non-empty value, then saves the account. The connector is not changed.
 */
using System;
using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.Pipe.PipeMsgs.Receive;
using BelnoZo.Business;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateServerInfoPipeMsgHandler : BasePipeMsgHandler
    {
        private UpdateServerInfoPipeMsg _objPipeMsg;
        private IAccountFactory AccountFactory { get { return Business.AccountFactory.getInstance(); } }

        public UpdateServerInfoPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                //The right type of message is passed to the handler.
                _objPipeMsg = (UpdateServerInfoPipeMsg)PipeMsg;

                // The lookup uses the account name from the message before any rename, so a
                // message can change ServerUserName on the account it names.
                Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);
                
                // An unknown account name makes the handler do nothing, with no error reported.
                if (objAccount != null)
                {
                    // Each field is overwritten only when its incoming value is non-empty. For
                    // example, a message with an empty UserName and a set STunnelCertificate
                    // changes only SSLTunnelCert.
                    if (!string.IsNullOrEmpty(_objPipeMsg.UserName))
                        objAccount.ServerUserName = _objPipeMsg.UserName;

                    // The PuTTY and OpenSSH keys arrive encrypted and are decrypted before
                    // storing, while the certificate is stored as received.
                    if (!string.IsNullOrEmpty(_objPipeMsg.PlinkPrivateKey))
                        objAccount.PuTTYKey = Crypter.decrypt(_objPipeMsg.PlinkPrivateKey, "Password");

                    if (!string.IsNullOrEmpty(_objPipeMsg.OpenSSHPrivateKey))
                        objAccount.OpenSSHKey = Crypter.decrypt(_objPipeMsg.OpenSSHPrivateKey, "Password");

                    if (!string.IsNullOrEmpty(_objPipeMsg.STunnelCertificate))
                        objAccount.SSLTunnelCert = _objPipeMsg.STunnelCertificate;

                    // Update runs even when no field changed, for instance when every incoming
                    // value is empty.
                    AccountFactory.Update(objAccount);
                }
            }
            catch (Exception ex) { ErrorReporter.report(LogCode.FileSyncRelated, "Error while running the UpdateServerInfoPipeMsgHandler.", ex); }
        }
    }
}
