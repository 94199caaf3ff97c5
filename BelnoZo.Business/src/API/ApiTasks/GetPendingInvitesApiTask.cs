using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API.ApiTasks
{
    /**
     * Api Tasks must only contain ONE method; runHandler(). 
     * The Api Engine will Parse the response from ther server
     * and push it to the runHandler() for post processing, like
     * saving data to the database, or updating views.
     * 
     * The generic ApiResponse is of BaseApiResponse type. This
     * base class can be ignored and the specialized class should be used.
     **/
    public class GetPendingInvitesApiTask : BaseCtrllerLoggedOnApiTask<GetPendingInvitesApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (GetPendingInvitesApiTask).Name);
        
        /// <summary>
        /// The comment below says Fileserver, but this task derives from the controller logged-on
        /// base.
        /// </summary>
        public GetPendingInvitesApiTask(Account pAccount) : base(pAccount)
        {
            // Initialize the API task with the correct Fileserver API task
            StringArguments["Task"] = "GetPendingInvites";
        }

        /// <summary>
        /// Only logs the outcome, and no invite data is saved or shown here.
        /// </summary>
        public override void runHandler(GetPendingInvitesApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetPendingInvites Api Task completed successfully!");
            
            }
            else
            {
                log.Info("GetPendingInvites Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
    }
}
