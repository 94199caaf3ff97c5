/*
 * Looks up roaming workspaces by name and creates new ones.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System;
using System.Linq;

namespace DB.Client.Repository
{
    public class WorkspaceRepository : Repository<Workspace>, IWorkspaceRepository
    {
        public WorkspaceRepository(IBraberiaContext context) : base(context)
        {
        }

        public Workspace GetByName(string pWorkspaceName)
        {
            // Returns null when no workspace has this exact Name.
            return Find(ws => ws.Name == pWorkspaceName).FirstOrDefault();
        }

        public Workspace CreateWorkspace(Guid id, string name, string lable)
        {
            // The lable parameter goes into Label; LocalReplicaID, the URLs and the flags are left
            // unset.
            var w = new Workspace
            {
                ID = id.ToString(),
                Name = name,
                Label = lable,
                CreationDstamp = DateTime.Now
            };
            
            Add(w);
            
            return w;
        }
    }
}
