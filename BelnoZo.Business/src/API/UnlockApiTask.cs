/*
 * Sends an unlock request for one relative path in a workspace, with the sync token, location ID,
 * client version and workspace name. The workspace given to the constructor is kept, so that on
 * success runHandler writes it back through WorkspaceFactory.Update. On failure only the status
 * and message are logged.
 */
using System;
using Accounts;
using AccessControl.Path.Settings;
using Logging;

using Utilities;

namespace BelnoZo.Business.API
{
    
    public class UnlockApiTask : BaseStorageApiTask<BaseApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (UnlockApiTask).Name);
        /// <summary>
        /// The same workspace object the constructor received. runHandler saves it on success.
        /// </summary>
        private Workspace _Workspace = null;

        public UnlockApiTask(Workspace pWs, String pSyncToken, String pRelativePath)
            : base(pWs)
        {
            this._Workspace = pWs;
            StringArguments["Task"] = "UnLock";
            StringArguments["Token"] = pSyncToken;
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
            StringArguments["FileserverName"] = pWs.Name;     
            StringArguments["Path"] = pRelativePath;     
        }
        
        public override void runHandler(BaseApiResponse pResponse)
        {
            if(pResponse.Success)
            {
                 log.Info("RenameFileserver Api Task completed successfully!");
                 // Saves the Workspace object held since construction. Nothing from the response
                 // is copied into it.
                 WorkspaceFactory.getInstance().Update(this._Workspace);
            }
            else
            {
                log.Info("RenameFileserver Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
    }


}
