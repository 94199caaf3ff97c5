/*
 * Creates an IEventInfo from a path, given as either a string or an IPath, together with an event
 * type and a node type.
 */
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using IO;

namespace SyncLib.Replica
{
    public interface IEventFactory
    {
        IEventInfo Create(string path, EventType eventType, NodeType nodeType);
        IEventInfo Create(IPath path, EventType eventType, NodeType nodeType);
    }
}
