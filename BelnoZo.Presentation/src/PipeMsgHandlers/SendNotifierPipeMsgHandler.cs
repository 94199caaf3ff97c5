/*
 * Handles a pipe message carrying a free-text notification: when its location id is empty or
 * equals this client's location, the text and URL are shown through the GUI manager with an empty
 * title and the wait flag set.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Presentation.Notifications;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class SendNotifierPipeMsgHandler : BasePipeMsgHandler
    {
        private SendNotifierPipeMsg _objPipeMsg = null;

        public SendNotifierPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (SendNotifierPipeMsg)PipeMsg;

                // Both branches make the same call; a location id belonging to another client
                // shows nothing, and failures are reported instead of thrown.
                if (string.IsNullOrEmpty(_objPipeMsg.LocationId)){
                    // All clients
                    GUIManager.notify(string.Empty, _objPipeMsg.Message, true, _objPipeMsg.URL);
                    
                } else if (_objPipeMsg.LocationId==Settings.LocationID.ToString()) {
                    // Specific location
                    GUIManager.notify(string.Empty, _objPipeMsg.Message, true, _objPipeMsg.URL);
                }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the SendNotifierPipeMsgHandler.", ex);
            }
        }
    }
}
