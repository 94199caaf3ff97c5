/*
 * Local ACLs: creation of one holding an encrypted workspace key, and listing of the active ones.
 */
using DB.Client.Entity.Local;
using DB.Repository;
using System;
using System.Collections.Generic;

namespace DB.Client.Repository.Local {
    public interface IAclRepository : IRepository<Acl> {
        Acl Create(Guid ID, string encryptedWorkspaceKey);

        List<Acl> GetActiveAcls();
    }
}
