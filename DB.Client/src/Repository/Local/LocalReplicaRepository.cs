/*
 * Looks up local replicas by drive type or by ID.
 */
using DB.Client.Entity.Local;
using DB.Data;
using DB.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DB.Client.Repository.Local
{
    public class LocalReplicaRepository : Repository<LocalReplica>, ILocalReplicaRepository
    {
        public LocalReplicaRepository(IBraberiaContext context) : base(context)
        {
        }

        public List<LocalReplica> GetLocalReplicasByType(VirtualDriveType pType)
        {
            // Compares the enum name with the stored Type string, so a query for AutoDetect misses
            // rows whose unparsable Type GetVirtualDriveType would report as AutoDetect.
            return Find(lr => lr.Type == pType.ToString()).ToList();
        }
        
        public LocalReplica GetByID(Guid id)
        {
            // Guid.ToString gives the same lowercase hyphenated form that LocalEntity generates;
            // the result is null when no row matches.
            return Find(r => r.ID == id.ToString()).FirstOrDefault();
        }
    }
}
