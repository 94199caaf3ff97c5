/*
 * Handles an account-info pipe message by finding the named account and asking the account task to
 * refresh its information; any exception is reported instead of thrown.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateAccountInfoPipeMsgHandler : BasePipeMsgHandler
    {
        private UpdateAccountInfoPipeMsg _objPipeMsg = null;

        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        public UpdateAccountInfoPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (UpdateAccountInfoPipeMsg)PipeMsg;

                // The lookup uses the server user name carried in the message.
                Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);

                AccountTask.getInstance().updateAccountInfo(objAccount);
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the UpdateAccountInfoPipeMsgHandler.", ex);
            }
        }
    }
}
