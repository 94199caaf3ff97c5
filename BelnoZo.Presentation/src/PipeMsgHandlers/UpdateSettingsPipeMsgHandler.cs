/*
 * Handles a settings-update pipe message by starting an asynchronous fetch of the client settings;
 * the message content itself is not read.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.API;
using Logging;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateSettingsPipeMsgHandler : BasePipeMsgHandler
    {
        protected static readonly ILog log = LogManager.GetClassLogger(typeof(UpdateSettingsPipeMsgHandler));
        private UpdateSettingsPipeMsg _objPipeMsg = null;

        public UpdateSettingsPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                // Only the start of the request falls inside this try block.
                ApiTaskFactory.getInstance().GetClientSettings().sendAsync();
            }
            catch (Exception ex)
            {
                // A failure is written to the class log with only its message text and is also
                // reported with the full exception.
                log.Error("Error in updating settings: "+ex.Message);
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the UpdateSettingsPipeMsgHandler.", ex);
            }
        }
    }
}
