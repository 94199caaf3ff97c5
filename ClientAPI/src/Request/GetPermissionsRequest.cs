/*
 * Asks the controller for one email's permissions in a workspace, sent as FileserverName,
 * optionally narrowed to a Path that is left out when blank.
 */
namespace ClientAPI.Request
{
    public class GetPermissionsRequest : ControllerTokenRequest
    {
        public GetPermissionsRequest(string token, string email, string workspaceName, string path = null) : base(token)
        {
            Params.Add("Email", email);
            Params.Add("FileserverName", workspaceName);
            if (!string.IsNullOrWhiteSpace(path))
            {
                Params.Add("Path", path);
            }
        }


        public override string GetTask()
        {
            return "GetPermissions";
        }
    }
}
