/*
 * Reports a theft guard success to the server with only this location's ID as payload; RunHandler
 * ignores the response.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class TheftGuardSuccessPipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{

		public TheftGuardSuccessPipeTask()
		{
			PipeMsg = new TheftGuardSuccessPipeMsg(Settings.LocationID.ToString());
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{}
	}
}
