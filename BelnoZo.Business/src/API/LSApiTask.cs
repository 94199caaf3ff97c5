/*
 * Sends the ls storage task for a path in a named workspace, then logs whether the call succeeded,
 * adding status and message at debug level when it did not.
 */
using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class LSApiTask : BaseStorageLoggedOnApiTask<LSApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LSApiTask).Name);

        public LSApiTask(string pWorkspaceName, Account pAccount, string path)
            : base(pWorkspaceName, pAccount)
        {
            StringArguments["Task"] = "ls";
            // Local directory separators become slashes and a leading slash is added, so on
            // Windows "docs\a" is sent as "/docs/a".
            path = path.Replace(System.IO.Path.DirectorySeparatorChar, '/');
            if (!path.StartsWith("/")) path = "/" + path;
            StringArguments["Path"] = path;
        }

        /// <summary>
        /// Delegates to the name-based constructor, so only the workspace's Name is passed on to
        /// the base class.
        /// </summary>
        public LSApiTask(Workspace pWorkspace, Account pAccount, string path) : this(pWorkspace.Name, pAccount, path)
        {
            
        }
        
        override public void runHandler(LSApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("LS Api Task completed successfully!");
            }
            else
            {
                log.Info("LS Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
    }
}
