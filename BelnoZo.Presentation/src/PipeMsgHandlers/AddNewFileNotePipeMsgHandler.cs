/*
 * Takes a pipe message of this kind through the base constructor. ProcessMessage is empty, so this
 * handler acts on nothing in the message.
 */
using Utilities.ErrorReporting;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class AddNewFileNotePipeMsgHandler : BasePipeMsgHandler
    {
        public AddNewFileNotePipeMsgHandler(BasePipeMsg pPipeMsg):base(pPipeMsg)
        {
        }

        protected override void ProcessMessage()
        {
        }
    }
}
