/*
 * Queries workspace permissions and file servers for a token; path is optional and defaults to
 * null.
 */
namespace ClientAPI.Workspace
{
    using System.Collections.Generic;
    using ClientAPI.Response.Object;

    public interface IWorkspaceApi
    {
        List<Permission> GetPermissions(string token, string email, string workspaceName, string path = null);

        List<Fileserver> GetFileservers(string pToken);
    }
}
