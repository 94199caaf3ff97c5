/*
 * Task for the get-account-status message, keyed by location ID and email; its empty handler
 * leaves any use of the response to OnPipeMsgHandled subscribers.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class GetAccountStatusPipeTask : BasePipeTask<GetAccountStatusPipeMsgResponse>
    {
        public GetAccountStatusPipeTask(string pEmail)
        {
            this.PipeMsg = new GetAccountStatusPipeMsg(Settings.LocationID.ToString(), pEmail);
        }

        public override void RunHandler(GetAccountStatusPipeMsgResponse pResponse)
        {
        }
    }
}
