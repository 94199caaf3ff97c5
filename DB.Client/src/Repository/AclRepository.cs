/*
 * Creates roaming ACL rows that link an account to a workspace.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System;

namespace DB.Client.Repository
{
    public class AclRepository : Repository<Acl>, IAclRepository
    {
        public AclRepository(IBraberiaContext context) : base(context)
        {
        }

        public Acl Create(Guid ID, Guid accountID, Guid workspaceID)
        {
            // All three Guids are stored as strings, and the same instance passed to Add is
            // returned so the caller can keep working with it.
            var a = new Acl
            {
                ID = ID.ToString(),
                AccountID = accountID.ToString(),
                WorkspaceID = workspaceID.ToString(),
                CreationDstamp = DateTime.Now
            };

            Add(a);

            return a;
        }
    }
}
