/*
 * Task for the check-account-status message, sent with location ID and email; its handler does
 * nothing, so results reach callers only through OnPipeMsgHandled.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class CheckAccountStatusPipeTask : BasePipeTask<CheckAccountStatusPipeMsgResponse>
    {
        public CheckAccountStatusPipeTask(string pEmail)
        {
            this.PipeMsg = new CheckAccountStatusPipeMsg(Settings.LocationID.ToString(), pEmail);
        }

        public override void RunHandler(CheckAccountStatusPipeMsgResponse pResponse)
        {
        }
    }
}
