/*
 * Asks the storage API to lock one path in a workspace for a given number of seconds,
 * authenticated by a sync token rather than an account; on success it saves the workspace through
 * WorkspaceFactory.
 */
using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class LockApiTask : BaseStorageApiTask<BaseApiResponse>
    {
        private Workspace _Workspace;
        /// <summary>
        /// The relative path is sent as given, without separator or leading-slash normalisation,
        /// and the duration goes out as a decimal string, so 300 becomes "300".
        /// </summary>
        public LockApiTask(Workspace pWs, string pSyncToken, string pRelativePath, int durationInSeconds)
            : base(pWs)
        {
            _Workspace = pWs;

            StringArguments["Task"] = "CreateLock";
            StringArguments["Token"] = pSyncToken;
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
            StringArguments["FileserverName"] = pWs.Name;
            StringArguments["Path"] = pRelativePath;
            StringArguments["Duration"] = durationInSeconds.ToString();
        }

        public override void runHandler(BaseApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("RenameFileserver Api Task completed successfully!");

                // The workspace from the constructor is saved only after a successful lock; on
                // failure only the status and message are logged, at Debug.
                WorkspaceFactory.getInstance().Update(_Workspace);
            }
            else
            {
                log.Info("RenameFileserver Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LockApiTask).Name);
    }
}
