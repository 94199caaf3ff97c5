/*
 * Contract for listing a user's permissions in a workspace, optionally under one path.
 */
using System.Collections.Generic;
using ClientAPI.Response.Object;

namespace ClientAPI.Permission
{
    public interface IPermissionApi
    {
        List<ClientAPI.Response.Object.Permission> GetPermissions(string token, string email, string workspaceName, string path = null);
    }
}
