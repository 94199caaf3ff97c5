/*
 * Builds client event records by wrapping the given path, event type and node type in a new
 * ClientEventInfo on each call.
 */
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using IO;

namespace SyncLib.Client.Replica {
    public class ClientEventFactory : IClientEventFactory {
        public IClientEventInfo Create(IO.Path.IPath path, EventType eventType, NodeType nodeType) {
            return new ClientEventInfo(path, eventType, nodeType);
        }
    }
}
