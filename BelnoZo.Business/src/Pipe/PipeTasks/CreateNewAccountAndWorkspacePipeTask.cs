/*
 * Prepares the request to create a new account along with its workspaces, converting each
 * WorkspaceType into the type text the message carries and pulling location, analytics and
 * branding values from Settings.
 */
using System.Collections.Generic;
using Utilities;
using BelnoZo.Data;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeMsgs.Send;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class CreateNewAccountAndWorkspacePipeTask : BasePipeTask<CreateNewAccountAndWorkspacePipeMsgResponse>
    {        
        public CreateNewAccountAndWorkspacePipeTask(string pEmail, string pNewPassword, string pLocationName, string pFirstName, string pLastName, string pPhone, Dictionary<string, WorkspaceType> pNewWorkspaces)
        {
            Dictionary<string, string> lstWorkspaceElements = new Dictionary<string, string>();
			foreach (KeyValuePair<string, WorkspaceType> kvpItem in pNewWorkspaces)
			{
				// PersonalFileserver maps to "Personal Fileserver" and TeamFileserver to "Team
				// Fileserver", while any other value leaves the type empty; for {"Docs":
				// TeamFileserver} the entry becomes {"Docs": "Team Fileserver"}.
				string strWorkspaceType = "";
				if (kvpItem.Value == WorkspaceType.PersonalFileserver)
				{
					strWorkspaceType = "Personal Fileserver";
				}
				if (kvpItem.Value == WorkspaceType.TeamFileserver)
				{
					strWorkspaceType = "Team Fileserver";
				}
				// Keys come from the incoming dictionary, so they are unique and Add meets no
				// duplicate.
				lstWorkspaceElements.Add(kvpItem.Key, strWorkspaceType);
			}

			PipeMsg = new CreateNewAccountAndWorkspacePipeMsg(Settings.LocationID.ToString(), pEmail, pNewPassword, pLocationName, pFirstName, pLastName, pPhone, lstWorkspaceElements, Settings.GoogleAnalyticsCampaign,
                                                                Settings.GoogleAnalyticsSource, Settings.GoogleAnalyticsTerm, Settings.GoogleAnalyticsMedium, Settings.GoogleAnalyticsContent, Settings.BrandingID);
        }

        public override void RunHandler(CreateNewAccountAndWorkspacePipeMsgResponse pResponse)
        {
        }
    }
}
