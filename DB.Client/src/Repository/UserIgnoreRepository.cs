/*
 * Reads the ignore entries that belong to one workspace.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System.Collections.Generic;

namespace DB.Client.Repository
{
    public class UserIgnoreRepository : Repository<UserIgnore>, IUserIgnoreRepository
    {
        public UserIgnoreRepository(IBraberiaContext context) : base(context)
        {
        }

        public IEnumerable<UserIgnore> GetByWorkspaceID(string pWorkspaceID)
        {
            // Filters on the exact WorkspaceID string; inactive entries are included, since Active
            // is not checked.
            return Find(i => i.WorkspaceID == pWorkspaceID);
        }
    }
}
