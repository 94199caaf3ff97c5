/*
 * Asks the server whether a workspace label is available, sending it with the location ID;
 * RunHandler leaves the typed response untouched.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class WorkspaceAvailablePipeTask : BasePipeTask<WorkspaceAvailablePipeMsgResponse>
	{
		public WorkspaceAvailablePipeTask(string pWorkspaceLabel)
		{
			PipeMsg = new WorkspaceAvailablePipeMsg(Settings.LocationID.ToString(), pWorkspaceLabel);
		}

		public override void RunHandler(WorkspaceAvailablePipeMsgResponse pResponse)
		{

		}
	}
}
