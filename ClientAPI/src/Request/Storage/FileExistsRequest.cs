/*
 * Storage request asking whether a path exists in a workspace, with no token or API key added
 * here.
 */
namespace ClientAPI.Request.Storage
{
    public class FileExistsRequest : StorageRequest
    {
        public FileExistsRequest(string workspaceName, string path)
        {
            Params.Add("FileserverName", workspaceName);
            Params.Add("Path", path);
        }

        public override string GetTask()
        {
            return "FileExists";
        }
    }
}
