/*
 * Asks the controller to give a workspace a new label. Only after the server reports success is
 * that label applied locally and the workspace saved through WorkspaceFactory.
 */
using Ignores;
using Logging;
using static BelnoZo.Business.Settings;

namespace BelnoZo.Business.API
{
    public class RenameFileserverApiTask : BaseCtrllerLoggedOnApiTask<BaseApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(RenameFileserverApiTask).Name);

        /// <summary>
        /// Label and workspace are kept so runHandler can apply the change once the response
        /// arrives; the label is not touched before then.
        /// </summary>
        private string _strNewLabel;
        private Workspace _objWorkspace;

        public RenameFileserverApiTask(Account pAcc, Workspace pWs, string pNewLabel)
            : base(pAcc)
        {
            _strNewLabel = pNewLabel;
            _objWorkspace = pWs;

            StringArguments["Task"] = "RenameFileserver";
            StringArguments["LocationID"] = LocationID.ToString();
            StringArguments["ClientVersion"] = ClientVersion.ToString();
            // The workspace is identified by its Name, which stays unchanged; only the label
            // changes.
            StringArguments["FileserverName"] = pWs.Name;
            StringArguments["NewFileserverLabel"] = pNewLabel;
        }

        override public void runHandler(BaseApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("RenameFileserver Api Task completed successfully!");
				_objWorkspace.Label = _strNewLabel;
                WorkspaceFactory.getInstance().Update(_objWorkspace);
            }
            else
            {
                log.Info("RenameFileserver Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
    }
}
