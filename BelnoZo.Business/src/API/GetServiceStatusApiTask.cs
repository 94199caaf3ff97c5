/*
 * Queries service status at a URL chosen by the caller rather than one built from Settings,
 * sending only the task name; the handler logs success at Info and failure details at Debug.
 */
using BelnoZo.Business.API.ApiResponses;

using Logging;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Derives from BaseApiTask directly, not from the controller base classes the other tasks use.
    /// </summary>
    public class GetServiceStatusApiTask : BaseApiTask<GetServiceStatusApiResponse>
    {
        private string _strApiUrl;

        /// <summary>
        /// Returns the caller's URL, which can be reassigned before sending.
        /// </summary>
        protected override string ApiUrl { get { return _strApiUrl; } set { _strApiUrl = value; } }

        public GetServiceStatusApiTask(string pApiUrl)
        {
            _strApiUrl = pApiUrl;
            StringArguments["Task"] = "GetServiceStatus";
        }

        public override void runHandler(GetServiceStatusApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetServiceStatus Api Task completed successfully!");
            }
            else
            {
                log.Info("GetServiceStatus Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetServiceStatusApiTask).Name);
    }
}
