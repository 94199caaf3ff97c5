/*
 * Answers a pipe request for log files by sending this installation's logs, limited by the
 * message's maximum log file age, and reports any failure rather than throwing.
 */
using System;
using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.Pipe.PipeMsgs.Receive;
using BelnoZo.Business;
using Utilities.LogSender;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class SendLogFilesPipeMsgHandler : BasePipeMsgHandler
    {
        private SendLogFilesPipeMsg _objPipeMsg;

        public SendLogFilesPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                //The right type of message is passed to the handler.
                _objPipeMsg = (SendLogFilesPipeMsg)PipeMsg;

                //Check the installation is trying to send own logfiles.
                if(_objPipeMsg.LocationId == Settings.LocationID.ToString())
                    LogSender.send(_objPipeMsg.MaxLogFileAge);
            }
            catch (Exception ex) { ErrorReporter.report(LogCode.FileSyncRelated, "Error while running the SendLogFilesPipeMsgHandler.", ex); }
        }
    }
}
