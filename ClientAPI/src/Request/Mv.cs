/*
 * Storage request carrying old and new relative paths with workspace, location, client version and
 * token; the token goes straight into Params, and Task defaults to Mv.
 */
namespace ClientAPI.Request
{
    public class Mv : StorageRequest
    {
        public Mv(string pWorkspaceName, string pAccountToken, string pLocationID, string pClientVersion, string pOldRelativePath,
                      string pNewRelativePath)
        {
            Params.Add("LocationID", pLocationID);
            Params.Add("ClientVersion", pClientVersion);
            Params.Add("FileserverName", pWorkspaceName);
            Params.Add("Token", pAccountToken);
            Params.Add("OldPath", pOldRelativePath);
            Params.Add("NewPath", pNewRelativePath);
        }
    }
}
