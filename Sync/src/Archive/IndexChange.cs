/*
 * Records one index change as relative path strings for the node and its parent, together with the
 * node type and event type.
 */
using IO;
using IO.Path;
using SyncLib.DB;

namespace Sync.Archive
{
    public class IndexChange
    {
        public string Path { get; private set; }
        public string Parent { get; private set; }
        public NodeType NodeType { get; private set; }
        /// <summary>
        /// EventType is the only property with a public setter, so a collector can overwrite the
        /// event of a change it already holds.
        /// </summary>
        public EventType EventType { get; set; }
        /// <summary>
        /// Forwards the node's Path and Type to the path-based constructor.
        /// </summary>
        public IndexChange(INodeInfo nodeInfo, EventType eventType) : this(nodeInfo.Path, nodeInfo.Type, eventType) { }
        public IndexChange(IPath path, NodeType nodeType, EventType eventType)
        {
            Path = path.Relative;
            Parent = path.Parent.Relative;
            NodeType = nodeType;
            EventType = eventType;
        }
    }
}
