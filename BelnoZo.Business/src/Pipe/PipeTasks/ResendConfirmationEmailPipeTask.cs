/*
 * Asks the server to resend the account confirmation mail for an e-mail address, sending this
 * location's ID along; RunHandler ignores the response.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class ResendConfirmationEmailPipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{
		public ResendConfirmationEmailPipeTask(string pEmail)
		{
			PipeMsg = new ResendConfirmAccountMailPipeMsg(Settings.LocationID.ToString(), pEmail);
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{
		}
	}
}
