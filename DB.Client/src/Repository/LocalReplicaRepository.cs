/*
 * Finds roaming local replicas by ID and creates new ones from sync timing values.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System;
using System.Linq;

namespace DB.Client.Repository
{
    public class LocalReplicaRepository : Repository<LocalReplica>, ILocalReplicaRepository
    {
        public LocalReplicaRepository(IBraberiaContext context) : base(context)
        {
        }
        
        public LocalReplica GetByID(Guid id)
        {
            // The Guid is compared in its lowercase hyphenated string form; the result is null
            // when nothing matches.
            return Find(r => r.ID == id.ToString()).FirstOrDefault();
        }
        
        public LocalReplica CreateReplica(int autoSyncInterval, int fileSystemSyncDelay)
        {
            // Only the two timing values and the creation time are set here; ID is not assigned,
            // so it keeps whatever the base entity type gives it.
            var a = new LocalReplica
            {
                AutoSyncInterval = autoSyncInterval,
                FileSystemSyncDelay = fileSystemSyncDelay,
                CreationDstamp = DateTime.Now
            };

            Add(a);
            
            return a;
        }
    }
}
