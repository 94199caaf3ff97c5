/*
 * Storage request listing a workspace path; the token goes in through StorageTokenRequest, and
 * Task is Ls.
 */
namespace ClientAPI.Request.Storage
{
    public class LsRequest : StorageTokenRequest
    {
        public LsRequest(string token, string workspaceName, string path)
        : base(token)
        {
            Params.Add("FileserverName", workspaceName);
            Params.Add("Path", path);
        }

        public override string GetTask()
        {
            return "Ls";
        }
    }
}
