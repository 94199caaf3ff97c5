/*
 * Handles a new-workspace pipe message by finding the account it names and asking the account task
 * to refresh that account's info; any failure is reported, not thrown.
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
    public class NewWorkspacePipeMsgHandler : BasePipeMsgHandler
    {
        private NewWorkspacePipeMsg _objPipeMsg = null;
        /// <summary>
        /// Holds the looked-up account; only ProcessMessage reads or writes it.
        /// </summary>
        private Account _objAccount = null;

        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        public NewWorkspacePipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (NewWorkspacePipeMsg)PipeMsg;

                _objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);

                // Refreshing the account info is the only reaction to the message; its workspace
                // content is not read here.
                AccountTask.getInstance().updateAccountInfo(_objAccount);
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the NewWorkspacePipeMsgHandler.", ex);
            }
        }
    }
}
