/*
 * Asks the controller for the file servers of a logged-on account under the task name
 * "GetFileservers"; the handler only logs the outcome, with status and message at Debug on
 * failure.
 */
using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class GetFileserversApiTask : BaseCtrllerLoggedOnApiTask<GetFileserversApiResponse>
    {
        public GetFileserversApiTask(Account pAcc) : base(pAcc)
        {
            StringArguments["Task"] = "GetFileservers";
        }

        public override void runHandler(GetFileserversApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetFileserver Api Task completed successfully!");
            }
            else
            {
                log.Info("GetFileserver Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetFileserversApiTask).Name);
    }
}
