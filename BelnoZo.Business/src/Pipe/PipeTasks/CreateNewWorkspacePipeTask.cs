/*
 * Task that requests one new workspace under an existing account, sending that account's server
 * user name and password.
 */
using Utilities;
using BelnoZo.Data;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class CreateNewWorkspacePipeTask : BasePipeTask<CreateNewWorkspacePipeMsgResponse>
    {
        public CreateNewWorkspacePipeTask(Account pAccount, string pWorkspaceLabel, WorkspaceType pType)
        {
			// Same type mapping as the account-and-workspace task; an unmapped type is sent as an
			// empty Type element.
			string strWorkspaceType = "";
			if (pType == WorkspaceType.PersonalFileserver)
			{
				strWorkspaceType = "Personal Fileserver";
			}
			if (pType == WorkspaceType.TeamFileserver)
			{
				strWorkspaceType = "Team Fileserver";
			}
			PipeMsg = new CreateNewWorkspacePipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pWorkspaceLabel, strWorkspaceType);
        }

        public override void RunHandler(CreateNewWorkspacePipeMsgResponse pResponse)
        {
        }
    }
}
