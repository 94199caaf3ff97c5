/*
 * Requests that a workspace be changed to another type and, once the server reports success, sets
 * that type on the local workspace and saves it through WorkspaceFactory. The constructor keeps
 * the workspace and requested type for RunHandler.
 */
using System;
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class UpgradeWorkspacePipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{
		#region Variables

		private Workspace _objWorkspace;
		private WorkspaceType _enmRequestedType = WorkspaceType.TeamFileserver;

		#endregion

		public UpgradeWorkspacePipeTask(Account pAccount, Workspace pWorkspace, WorkspaceType pType)
		{
			_objWorkspace = pWorkspace;

			_enmRequestedType = pType;

			// Any WorkspaceType value other than these two leaves the type string empty.
			string typeString = "";

			if (pType == WorkspaceType.PersonalFileserver)
			{
				typeString = "Personal Fileserver";
			}
			if (pType == WorkspaceType.TeamFileserver)
			{
				typeString = "Team Fileserver";
			}
			

			PipeMsg = new UpgradeWorkspacePipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pWorkspace.Name
				,typeString);
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{
			if (pResponse.Success)
			{
				_objWorkspace.Type = _enmRequestedType;
				WorkspaceFactory.getInstance().Update(_objWorkspace);
			}
		}
	}
}
