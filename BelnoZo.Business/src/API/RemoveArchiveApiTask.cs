/*
 * Sends the RemoveArchive storage task for a workspace, named by its Name, with this client's
 * location and version, and takes no action on the response.
 */
using static BelnoZo.Business.Settings;

namespace BelnoZo.Business.API
{
    public class RemoveArchiveApiTask : BaseStorageLoggedOnApiTask<BaseApiResponse>
    {
        public RemoveArchiveApiTask(Account pAccount, Workspace pWorkspace)
            : base(pWorkspace.Name, pAccount)
        {
            StringArguments["Task"] = "RemoveArchive";
            StringArguments["LocationID"] = LocationID.ToString();
            StringArguments["ClientVersion"] = ClientVersion.ToString();
        }

        override public void runHandler(BaseApiResponse pResponse)
        {
            
        }
    }
}
