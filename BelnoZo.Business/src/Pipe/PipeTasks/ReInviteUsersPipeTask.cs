/*
 * Builds a re-invite message for one workspace from the account's server credentials, the location
 * ID, a message text and the users' addresses; RunHandler ignores the response.
 */
using System.Collections.Generic;
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class ReInviteUsersPipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{
		public ReInviteUsersPipeTask(Account pAccount, string pWorkspaceName, string pMessage, List<User> pReInvitedUsers)
		{
			List<string> invitedIemails = new List<string>();
			// Only each user's Email is sent, in list order, duplicates included.
			foreach (User i in pReInvitedUsers)
			{
				invitedIemails.Add(i.Email);
			}

			PipeMsg = new ReInviteUsersPipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pWorkspaceName, pMessage, invitedIemails);
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{
		}
	}
}
