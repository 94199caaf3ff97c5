/*
 * Asks the controller API to check a proposed fileserver label, sending the task name and label as
 * string arguments. runHandler only logs the outcome; callers read the result from send() or
 * OnApiMsgHandled, and RequestedLabel tells them which label was checked.
 */
using Logging;
using BelnoZo.Business.API.ApiResponses;
using System.Diagnostics;

namespace BelnoZo.Business.API
{
    public class CheckFileserverLabelApiTask : BaseCtrllerApiTask<CheckFileserverLabelApiResponse>
    {
        public CheckFileserverLabelApiTask (string pNewLabel) : base()
        {
            _strNewLabel = pNewLabel;
            StringArguments["Task"] = "CheckFileserverLabel";
            StringArguments["FileserverLabel"] = pNewLabel;
        }

        string _strNewLabel;

        public string RequestedLabel
        {
            get { return _strNewLabel; }
        }
        private readonly static ILog log = LogManager.GetClassLogger(typeof(CheckFileserverLabelApiTask).Name);

        public override void runHandler(CheckFileserverLabelApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("CheckFileserverLabel Api Task completed successfully!");
            }
            else {
                log.Info("CheckFileserverLabel Api Task was not successful.");
                // Status and message are logged at debug level only when the check fails.
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }


    }
}
