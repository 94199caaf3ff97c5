/*
 * Lists and creates local ACLs, whose state is kept in a Status string that holds an AclState
 * name.
 */
using DB.Client.Entity.Local;
using DB.Data;
using DB.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DB.Client.Repository.Local
{
    public class AclRepository : Repository<Acl>, IAclRepository
    {
        public AclRepository(IBraberiaContext context) : base(context)
        {
        }
        
        public List<Acl> GetActiveAcls()
        {
            // Compares against the enum name text, so a Status with different casing, or one
            // stored as a number, does not match.
            return Find(a => a.Status == AclState.Active.ToString()).ToList();
        }
        
        public Acl Create(Guid ID, string encryptedWorkspaceKey)
        {
            // New ACLs start out Inactive, so GetActiveAcls does not return them until their
            // Status is set to Active.
            var a = new Acl
            {
                ID = ID.ToString(),
                WorkspaceKey = encryptedWorkspaceKey,
                Status = AclState.Inactive.ToString(),
                CreationDstamp = DateTime.Now
            };

            Add(a);

            return a;
        }
    }
}
