/*
 * Wraps two workspace queries: file servers for a token, and permissions for a user in a
 * workspace. Each query is built as a request, sent through a new RequestFactory, and answered
 * with the list taken from the typed response.
 */
using System;
using System.Collections.Generic;
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI.Workspace
{
    public class WorkspaceApi : IWorkspaceApi
    {
        private readonly Logging.ILog applicationLog;

        public WorkspaceApi(Logging.ILog applicationLog)
        {
            this.applicationLog = applicationLog;
        }

        public List<Response.Object.Fileserver> GetFileservers(string pToken)
        {
            var request = new ClientAPI.Request.GetFileservers(pToken);
            var requestFactory = new RequestFactory();
            var response = requestFactory.Send<ClientAPI.Response.GetFileservers>(request);
            return response.Fileservers;
        }

        public List<Response.Object.Permission> GetPermissions(string token, string email, string workspaceName, string path = null)
        {
            // An omitted path stays null and is passed to the request unchanged.
            var request = new GetPermissionsRequest(token, email, workspaceName, path);
            var requestFactory = new RequestFactory();
            var response = requestFactory.Send<GetPermissionsResponse>(request);
            return response.Permissions;
        }
    }
}
