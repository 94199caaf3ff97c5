/*
 * Asks the server to resend the confirmation email to a given address. The task derives from the
 * controller task base that is not tied to a logged-on account. runHandler only logs success, or
 * failure with status and message at Debug level.
 */
using System;

using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API.ApiTasks
{
    
    public class ResendConfirmationEmailApiTask : BaseCtrllerApiTask<ResendConfirmationEmailApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (ResendConfirmationEmailApiTask).Name);

        public override void runHandler(ResendConfirmationEmailApiResponse pResponse)
        {
            if(pResponse.Success)
            {
                log.Info("ResendConfirmationEmail Api Task completed successfully!");
            }
            else
            {
                log.Info("ResendConfirmationEmail Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
        
        public ResendConfirmationEmailApiTask(String pEmail)
        {
            StringArguments["Task"] = "ResendConfirmationEmail";
            StringArguments["Email"] = pEmail;
        }
    }
}
