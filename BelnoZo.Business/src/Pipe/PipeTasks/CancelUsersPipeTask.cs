/*
 * Sends a request to cancel a set of users from a workspace, listing them by email, and on a
 * successful response deletes each of those users through the user factory.
 */
using System.Collections.Generic;
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class CancelUsersPipeTask : BasePipeTask<DefaultPipeMsgResponse>
    {
        /// <summary>
        /// Kept so the handler deletes the same User objects whose emails were sent.
        /// </summary>
        private List<User> _lstUsers;
        private IUserFactory UserIgnoreFactory { get { return BelnoZo.Business.UserFactory.getInstance(); } }

        public CancelUsersPipeTask(Account pAccount, Workspace pWorkspace, List<User> pUsers)
        {
            _lstUsers = pUsers;
            List<string> lstEmails = new List<string>();
            foreach (User Ignoree in _lstUsers)
            {
                lstEmails.Add(Ignoree.Email);
            }

            PipeMsg = new CancelUsersPipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pWorkspace.Name, lstEmails);
        }

        public override void RunHandler(DefaultPipeMsgResponse pResponse)
        {
            // On failure nothing is deleted, leaving the local users as they were.
            if (pResponse.Success)
            {
                foreach (User ignoree in _lstUsers)
                {
                    this.UserIgnoreFactory.Delete(ignoree);
                }
            }
	    }
    }
}
