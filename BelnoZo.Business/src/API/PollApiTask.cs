/*
 * Sends the Poll controller task for a logged-on account and only logs the outcome: failure is
 * logged at info level, with status and message at debug level.
 */
using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class PollApiTask : BaseCtrllerLoggedOnApiTask<PollApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(PollApiTask).Name);

        public PollApiTask(Account pAccount) : base(pAccount)
        {
            StringArguments["Task"] = "Poll";
        }

        override public void runHandler(PollApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("Poll Api Task completed successfully!");
            }
            else
            {
                log.Info("Poll Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
    }
}
