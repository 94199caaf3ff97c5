/*
 * Builds the sync pipeline's workers. One factory builds the handler for a compared event from the
 * replicas, node cache and log, and the other wraps a handler into an executable action tied to a
 * cancellation token.
 */
using System.Threading;
using IO.Path;
using SyncLib.DB.Models;
using Sync.Replica;
using SyncLib.DB;
using DaldeNor;
using Logging;

namespace SyncLib.Client.Syncing
{
    public interface ISyncHandleActionFactory
    {
        ISyncHandleAction CreateAction(ISyncHandler handler, CancellationToken token);
    }

    public interface ISyncHandlerFactory
    {
        ISyncHandler CreateHandler(IIdentifiable pUniqueSyncjobId, ICompareEvent pEvent, ILocalReplica pLocal,
            IRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog syncLog);
    }
}
