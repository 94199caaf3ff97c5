/*
 * Roaming replicas: lookup by id, or creation from an auto-sync interval and a file-system sync
 * delay.
 */
using DB.Client.Entity;
using DB.Repository;
using System;

namespace DB.Client.Repository {
    public interface ILocalReplicaRepository : IRepository<LocalReplica> {
        LocalReplica GetByID(Guid id);
        LocalReplica CreateReplica(int autoSyncInterval, int fileSystemSyncDelay);
    }
}
