/*
 * Asks the server for the password policy of a logged-on account. The handler only logs whether
 * the call succeeded, with status and message at Debug level on failure, and stores nothing from
 * the response.
 */
using Logging;

namespace BelnoZo.Business.API.ApiTasks
{
    public class GetPasswordPolicyApiTask : BaseCtrllerLoggedOnApiTask<GetPasswordPolicyApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (GetPasswordPolicyApiTask).Name);
        
        public GetPasswordPolicyApiTask(Account pAccount) : base(pAccount)
        {
            // Initialize the API task with the correct AccountController API task
            StringArguments["Task"] = "GetPasswordPolicy";
        }


        public override void runHandler(GetPasswordPolicyApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetPasswordPolicy Api Task completed successfully!");
            }
            else
            {
                log.Info("GetPasswordPolicy Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }

    }
}
