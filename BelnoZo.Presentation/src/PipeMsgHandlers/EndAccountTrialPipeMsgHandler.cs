/*
 * Handles a pipe message that ends an account's trial: when the message carries no location id, or
 * its id equals this client's location id, the account found by server user name has Trial cleared
 * and is saved. Afterwards an info entry is reported, and any exception is reported instead of
 * thrown.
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
    public class EndAccountTrialPipeMsgHandler : BasePipeMsgHandler
    {
        private EndAccountTrialPipeMsg _objPipeMsg = null;

        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        public EndAccountTrialPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (EndAccountTrialPipeMsg)PipeMsg;

                // A null or empty location id addresses all clients; otherwise it is compared as a
                // string with this client's location id, and a mismatch changes nothing.
                if (string.IsNullOrEmpty(_objPipeMsg.LocationId)){
                    // All clients
                    EndTrial(_objPipeMsg);

                } else if (_objPipeMsg.LocationId==Settings.LocationID.ToString()){
                    // Specific location
                    EndTrial(_objPipeMsg);
                }

                // The info code is the offset plus the event code; this entry is reported even
                // when the location did not match.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPE_MSG_INFO_OFFSET + (int)LogCode.ENDACCOUNTTRIAL_PIPEMSG_RECEIVED, "Ended Trial");
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the EndAccountTrialPipeMsgHandler.", ex);
            }
        }

        /// <summary>
        /// Looks up the account again by the name in the message and persists the cleared flag
        /// through the factory.
        /// </summary>
        private void EndTrial(EndAccountTrialPipeMsg pPipeMsg)
        {
            Account objAccount = AccountFactory.getByServerUserName(pPipeMsg.AccountName);
            objAccount.Trial = false;
            AccountFactory.Update(objAccount);
        }
    }
}
