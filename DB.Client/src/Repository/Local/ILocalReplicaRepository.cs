/*
 * Local replicas: lookup of one by id, or listing of all replicas of one VirtualDriveType.
 */
using DB.Client.Entity.Local;
using DB.Repository;
using System;
using System.Collections.Generic;

namespace DB.Client.Repository.Local {
    public interface ILocalReplicaRepository : IRepository<LocalReplica> {
        LocalReplica GetByID(Guid id);

        List<LocalReplica> GetLocalReplicasByType(VirtualDriveType pType);
    }
}
