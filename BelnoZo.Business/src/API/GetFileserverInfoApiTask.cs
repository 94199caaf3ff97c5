/*
 * Requests information about one file server by name for a logged-on account; the handler only
 * logs the outcome. The workspace constructor chains into the name constructor using the
 * workspace's name and then keeps the workspace, which the Workspace property returns.
 */
using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class GetFileserverInfoApiTask : BaseCtrllerLoggedOnApiTask<GetFileserverInfoApiResponse>
    {
        private Workspace _objWorkspace;

        public GetFileserverInfoApiTask(Account pAcc, Workspace pWs, bool pExtendedInfo)
            : this(pAcc, pWs.Name, pExtendedInfo)
        {
            // Runs after the chained constructor has filled the arguments; with the name-only
            // constructor the field stays null, so Workspace returns null.
            _objWorkspace = pWs;
        }

        private System.Guid _gidRequestId = System.Guid.Empty;

        public GetFileserverInfoApiTask(Account pAcc, string pFileserverName, bool pExtendedInfo)
            : base(pAcc)
        {
            StringArguments["Task"] = "GetFileserverInfo";
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();

            StringArguments["FileserverName"] = pFileserverName;

            // Sent as "True" or "False".
            StringArguments["ExtendedInfo"] = pExtendedInfo.ToString();
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override void runHandler(GetFileserverInfoApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetFileserverInfo Api Task completed successfully!");
            }
            else
            {
                log.Info("GetFileserverInfo Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetFileserverInfoApiTask).Name);
    }
}
