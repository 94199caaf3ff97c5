/*
 * Lists user-ignore records for one workspace, taking its ID as a string.
 */
using DB.Client.Entity;
using DB.Repository;
using System.Collections.Generic;

namespace DB.Client.Repository {
    public interface IUserIgnoreRepository : IRepository<UserIgnore> {

        IEnumerable<UserIgnore> GetByWorkspaceID(string pWorkspaceID);
    }
}
