/*
 * Asks the server to resend an invitation to an e-mail address, sending this location's ID along;
 * the response is ignored.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class ResendInvitePipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{
		public ResendInvitePipeTask(string pEmail)
		{
			PipeMsg = new ResendInvitePipeMsg(Settings.LocationID.ToString(), pEmail);

		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{
			
		}
	}
}
