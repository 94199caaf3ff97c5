/*
 * Looks up permissions. GetPermissions builds one request from the token, email, workspace name
 * and optional path, then sends it through the request factory. It returns the reply's Permission
 * list, or throws ApiException with the reply's status when that is not Success.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI.Permission
{
    public class PermissionAPi : BaseApi, IPermissionApi
    {
               public PermissionAPi() : base(new RequestFactory())
        {
        }

        [ExcludeFromCodeCoverage]
        public PermissionAPi(IRequestFactory requestFactory) : base(requestFactory)
        {
        }

        /// <summary>
        /// path defaults to null and is passed to GetPermissionsRequest unchanged.
        /// </summary>
        public List<ClientAPI.Response.Object.Permission> GetPermissions(string token, string email, string workspaceName, string path = null)
        {
            var getPermissionsRequest = new GetPermissionsRequest(token, email, workspaceName, path);

            var response = requestFactory.Send<GetPermissionsResponse>(getPermissionsRequest);

            if (response.Status != Status.Success)
            {
                throw new Exceptions.ApiException(response.Status, $"Get Permissions failed with status: {response.Status}");
            }

            return response.Permissions;
        }
    }
}
