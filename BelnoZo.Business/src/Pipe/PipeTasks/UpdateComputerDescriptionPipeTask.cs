/*
 * Sends a new description for this computer, identified by the location ID, together with the
 * account's server credentials; RunHandler does nothing with the default response.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class UpdateComputerDescriptionPipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{
		public UpdateComputerDescriptionPipeTask(Account pAccount, string pDescription)
		{
			PipeMsg = new UpdateComputerDescriptionPipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pDescription);
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{}
	}
}
