/*
 * Creates a roaming ACL that links one account to one workspace.
 */
using DB.Client.Entity;
using DB.Repository;
using System;

namespace DB.Client.Repository {
    public interface IAclRepository : IRepository<Acl> {
        Acl Create(Guid ID, Guid accountID, Guid workspaceID);
    }
}
