/*
 * Handles a message that carries an SSL tunnel certificate for an account. The account is looked
 * up by AccountName, and the certificate is stored as received without decryption. On Windows, a
 * non-empty certificate sets the connector to StunnelConnector, whatever the connector was before.
 */
using System;
using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.Pipe.PipeMsgs.Receive;
using BelnoZo.Business;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateSSLCertificatePipeMsgHandler : BasePipeMsgHandler
    {
        private UpdateSSLCertificatePipeMsg _objPipeMsg;
        private IAccountFactory AccountFactory { get { return Business.AccountFactory.getInstance(); } }

        public UpdateSSLCertificatePipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            // A wrong message type or an unknown account name throws inside this try. The error is
            // reported and no update happens.
            try
            {
                //The right type of message is passed to the handler.
                _objPipeMsg = (UpdateSSLCertificatePipeMsg)PipeMsg;

                //Account should be logon
                Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);

                //Update
                objAccount.SSLTunnelCert = _objPipeMsg.SSLCertificate;
                // The account is saved before the connector changes. An empty certificate is still
                // saved but leaves the connector as it was.
                AccountFactory.Update(objAccount);

                //Check reconnect
                if (!string.IsNullOrEmpty(objAccount.SSLTunnelCert) && CurrentEnvironment.Platform == OSPlatform.Windows)
                    Settings.Connector = Connector.StunnelConnector;
            }
            catch (Exception ex) { ErrorReporter.report(LogCode.FileSyncRelated, "Error while running the UpdateSSLCertificatePipeMsgHandler.", ex); }
        }
    }
}
