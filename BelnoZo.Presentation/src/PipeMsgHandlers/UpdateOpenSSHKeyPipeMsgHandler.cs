/*
 * Handles a message that carries an OpenSSH key for an account. The account is looked up by the
 * message's AccountName, and the key is decrypted and saved to it. The connector switches to
 * SHHConnector only when the saved key is not empty and the current connector is HttpConnector.
 */
using System;
using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.Pipe.PipeMsgs.Receive;
using BelnoZo.Business;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateOpenSSHKeyPipeMsgHandler : BasePipeMsgHandler
    {
        private UpdateOpenSSHKeyPipeMsg _objPipeMsg;
        private IAccountFactory AccountFactory { get { return Business.AccountFactory.getInstance(); } }

        public UpdateOpenSSHKeyPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            // A message of another type fails the cast, and a name with no matching account makes
            // the key assignment throw. In both cases the catch reports the error and nothing is
            // saved.
            try
            {
                //The right type of message is passed to the handler.
                _objPipeMsg = (UpdateOpenSSHKeyPipeMsg)PipeMsg;

                //Account should be logon

                Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);

                //OpenSSHKey must be decrypted

                String objNewOpenSSHKey = _objPipeMsg.OpenSSHKey;
                // The message carries the key encrypted. It is decrypted here, so the decrypted
                // value is what gets stored on the account.
                objNewOpenSSHKey = Crypter.decrypt(objNewOpenSSHKey, "Password");

                objAccount.OpenSSHKey = objNewOpenSSHKey;
                // The account is saved before the connector check. Any connector other than
                // HttpConnector, including StunnelConnector, is left unchanged.
                AccountFactory.Update(objAccount);

                //check client need to reconnect
                if(!string.IsNullOrEmpty(objAccount.OpenSSHKey) && Settings.Connector == Connector.HttpConnector)
                    Settings.Connector = Connector.SHHConnector;
            }
            catch (Exception ex) { ErrorReporter.report(LogCode.FileSyncRelated, "Error while running the UpdateOpenSSHKeyPipeMsgHandler.", ex); }
        }
    }
}
