/*
 * Sends an mv storage task that moves or renames one server path to another, keeping both paths so
 * a failure can be logged with them.
 */
using Logging;
using System;
using static BelnoZo.Business.Settings;

namespace BelnoZo.Business.API
{
    public class MoveApiTask : BaseStorageLoggedOnApiTask<BaseApiResponse>
    { 
        private string _strOldPath = string.Empty;
        private string _strNewPath = string.Empty;

		private static readonly ILog log = LogManager.GetClassLogger(typeof(MoveApiTask));

        /// <summary>Moves or renames an item on the server.</summary>
        /// <param name="pOldPath">The current server path.</param>
        /// <param name="pNewPath">The new server path.</param>
        public MoveApiTask(Account pAccount, Workspace pWorkspace, string pOldPath, string pNewPath, bool ignoreLocationId = false)
            : base(pWorkspace, pAccount)
        {
            StringArguments["Task"] = "mv";
            // Passing ignoreLocationId as true leaves LocationID out; ClientVersion is sent in
            // every case.
            if (!ignoreLocationId)
            {
                StringArguments["LocationID"] = LocationID.ToString();
            }
            StringArguments["ClientVersion"] = ClientVersion.ToString();

            // FileserverName is added only when the base class kept a workspace; its value is
            // taken from the parameter.
            if (_objWorkspace != null) { StringArguments["FileserverName"] = pWorkspace.Name; }

            // Only a leading slash is added here, and separators are not converted, so "docs/a"
            // becomes "/docs/a".
            if (!pOldPath.StartsWith("/")) pOldPath = "/" + pOldPath;

            StringArguments["OldPath"] = pOldPath;

            if (!pNewPath.StartsWith("/")) pNewPath = "/" + pNewPath;

            _strOldPath = pOldPath;
            _strNewPath = pNewPath;

            StringArguments["NewPath"] = pNewPath;
        }

        override public void runHandler(BaseApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("Successfully moved or renamed a file on the server.");

            }
            else
            {
                log.Error(String.Format("Failed to move or rename a file on the server. [OldPath:{0}] [NewPath:{1}] [API_Status:{2}] [API_Message:{3}]", _strOldPath, _strNewPath, pResponse.Status, pResponse.Message));
            }
        }
    }
}
