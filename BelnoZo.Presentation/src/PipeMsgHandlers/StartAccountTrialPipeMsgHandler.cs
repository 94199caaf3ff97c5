/*
 * Handles a pipe message that starts an account's trial: when the location id is empty or matches
 * this client's location, the account found by server user name gets Trial set and the expiry from
 * the message, and is saved. An info entry follows, and exceptions are reported.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Presentation.Notifications;
using Utilities;


namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class StartAccountTrialPipeMsgHandler : BasePipeMsgHandler
    {
        private StartAccountTrialPipeMsg _objPipeMsg = null;

        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        public StartAccountTrialPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (StartAccountTrialPipeMsg)PipeMsg;

                // An empty location id addresses all clients; otherwise it must equal this
                // client's location id as a string.
                if (string.IsNullOrEmpty(_objPipeMsg.LocationId)){
                    // All clients
                    StartTrial(_objPipeMsg);

                } else if (_objPipeMsg.LocationId==Settings.LocationID.ToString()){
                    // Specific location
                    StartTrial(_objPipeMsg);
                }

                // The info code is the offset plus the event code; it is reported even when the
                // location did not match.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPE_MSG_INFO_OFFSET + (int)LogCode.STARTACCOUNTTRIAL_PIPEMSG_RECEIVED, "Started Trial");
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the StartAccountTrialPipeMsgHandler.", ex);
            }
        }

        /// <summary>
        /// Copies the expiry stamp from the message unchanged, then persists the account through
        /// the factory.
        /// </summary>
        private void StartTrial(StartAccountTrialPipeMsg pPipeMsg)
        {
            Account objAccount = AccountFactory.getByServerUserName(pPipeMsg.AccountName);
            objAccount.Trial = true;
            objAccount.TrialExpiryDate = pPipeMsg.TrialExpiryDstamp;
            AccountFactory.Update(objAccount);
        }
    }
}
