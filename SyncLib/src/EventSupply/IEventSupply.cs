using System.Collections.Generic;
using IO;
using IO.Path;

namespace SyncLib.EventSupply
{
    /// <summary>
    /// Written from its users (041 ClientEventSupplier implements it, IClientLocalReplica.InitializeEventSupply
    /// takes it): supplies the local and remote events and nodes under a path, recursively.
    /// </summary>
    public interface IEventSupply
    {
        EventResult GetRecursiveEventsFromPath(IPath path);
    }

    /// <summary>The events and nodes of both replicas under one path (041 ClientEventSupplier fills it).</summary>
    public class EventResult
    {
        public List<SyncLib.DB.Models.Event> LocalEvents;
        public List<SyncLib.DB.Models.Event> RemoteEvents;
        public List<INodeInfo> LocalNodes;
        public List<INodeInfo> RemoteNodes;
    }
}
