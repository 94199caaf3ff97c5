/*
 * Adapts a sync event gatherer, built over the client's local replica, to IEventSupply by turning
 * each recursive path query's local and remote events and nodes into an EventResult.
 */
using Logging;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.EventSupply;
using IO.Path;

namespace SyncLib.Client.EventSupply
{
    public class ClientEventSupplier : IEventSupply
    {
        private readonly ISyncEventGatherer gatherer;

        public ClientEventSupplier(IClientLocalReplica replica, ILog logger)
        {
            // The gatherer is created once per supplier, with null passed as its second argument.
            gatherer = new SyncEventGatherer(replica, null, logger);
        }

        public EventResult GetRecursiveEventsFromPath(IPath path)
        {
            RecursivePathEntries paths = gatherer.GetRecursiveEventsFromPath(path);
            return new EventResult
            {
                LocalEvents = paths.LocalEvents,
                RemoteEvents = paths.RemoteEvents,
                LocalNodes = paths.LocalNodes,
                RemoteNodes = paths.RemoteNodes
            };
        }
    }
}
