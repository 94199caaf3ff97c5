/*
 * Contracts for a single sync (its client, replicas, cancellation and transfer type), for a
 * collection of syncs looked up by ID and by workspace, and for a manager front end that mirrors
 * the collection's operations.
 */
using IO.Path;
using Messaging.Client;
using Sync.Messaging.Enum;
using Sync.Replica;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Sync
{
    /// <summary>
    /// Representation of a Sync
    /// </summary>
    public interface ISync
    {
        CancellationToken CancellationToken { get; }

        ISyncClient Client { get; }

        ILocalReplica LocalReplica { get; }

        IRemoteReplica RemoteReplica { get; }

        string SyncID { get; }

        void Cancel();

        TransferType TransferType { get; }

        void Dispose();
    }
    
    /// <summary>
    /// A list of ISyncs, of Syncs
    /// </summary>
    public interface ISyncList
    {
        void Add(ISync pSync);

        /// <summary>
        /// Setting pCancel to true asks the list to also cancel the sync it removes.
        /// </summary>
        void Remove(string pSyncID, bool pCancel = false);

        /// <summary>
        /// Looks a sync up by a Guid, although SyncID is a string; the list shown here compares
        /// against the Guid's string form.
        /// </summary>
        ISync Get(Guid pTaskID);

        List<ISync> Get(string pWorkpsaceName);

        void Clear();
    }

    /// <summary>
    /// SyncManagerInterface Interface
    /// </summary>
    public interface ISyncManager
    {
        void Add(ISync pSync);

        void Clear();

        ISync Get(Guid pTaskID);

        List<ISync> Get(string pWorkpsaceName);

        void Remove(string pSyncID, bool pCancel = false);
    }
}
