/*
 * Reports which accounts are logged on or logged off in a single workspace. It looks the workspace
 * up by the stored name on every call and passes its ID to the account factory's ID queries, which
 * walk all ACLs of that workspace.
 */
using System;
using System.Collections.Generic;
using AccessControl;
using Sync.Node;

namespace BelnoZo.Business
{
    public class ClientAccountIDProvider : IAccountIDProvider
    {
        private string workspaceName;

        public ClientAccountIDProvider(string pWorkspaceName)
        {
            this.workspaceName = pWorkspaceName;
        }

        public IEnumerable<Guid> GetLoggedOffAccountIDs()
        {
            // The workspace must exist under this name; a null result makes the .ID access throw.
            Workspace objCurrentWorkspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);
            return AccountFactory.getInstance().getAllLoggedOffAccountIDsByWorkspace(objCurrentWorkspace.ID);
        }

        public IEnumerable<Guid> GetLoggedOnAccountIDs()
        {
            Workspace objCurrentWorkspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);
            return AccountFactory.getInstance().getAllLoggedOnAccountIDsByWorkspace(objCurrentWorkspace.ID);
        }
    }
}
