/*
 * Common event fields: the path and its key, the parent, the event type and the node type.
 */
namespace SyncLib.DB.Models.Info
{
    public interface IEventInfo
    {
        string Path { get; set; }

        string PathKey { get; set; }

        string Parent { get; set; }

        EventType EventType { get; set; }

        IO.NodeType NodeType { get; set; }
    }
}
