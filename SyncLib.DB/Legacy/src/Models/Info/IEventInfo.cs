/*
 * Core event data shared by client, server and replica infos: path, keys, event and node type.
 */
using IO;

namespace SyncLib.DB.Models.Info
{
    public interface IEventInfo
    {
        string Path { get; set; }
        string PathKey { get; set; }
        string Parent { get; set; }
        EventType EventType { get; set; }
        NodeType NodeType { get; set; }
    }
}
