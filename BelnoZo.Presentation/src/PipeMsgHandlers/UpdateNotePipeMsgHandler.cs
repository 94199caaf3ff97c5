using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateNotePipeMsgHandler : BasePipeMsgHandler
    {
        public UpdateNotePipeMsgHandler(BasePipeMsg pPipeMsg):base(pPipeMsg)
        {
        }

        /// <summary>
        /// This message is accepted and handled by doing nothing at all.
        /// </summary>
        protected override void ProcessMessage()
        {
        }
    }
}
