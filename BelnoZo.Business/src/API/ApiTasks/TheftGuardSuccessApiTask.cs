/*
 * Reports a theft-guard success for a location ID, using the plain BaseApiResponse and reading no
 * field beyond its status and message. runHandler only logs the outcome.
 */
using System;

using Logging;

namespace BelnoZo.Business.API.ApiTasks
{
    
    public class TheftGuardSuccessApiTask : BaseCtrllerApiTask<BaseApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (TheftGuardSuccessApiTask).Name);

        public override void runHandler(BaseApiResponse pResponse)
        {
            if(pResponse.Success)
            {
                log.Info("TheftGuardSuccess Api Task completed successfully!");
            }
            else
            {
                log.Info("TheftGuardSuccess Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
        
        public TheftGuardSuccessApiTask(String pLocationID)
        {
            StringArguments["Task"] = "TheftGuardSuccess";
            StringArguments["LocationID"] = pLocationID;
        }
    }
}
