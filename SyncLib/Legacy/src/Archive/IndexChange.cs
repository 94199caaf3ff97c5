/*
 * Records one change as its relative path, its parent's relative path, a node type and an event
 * type, built from either an IPath or an INodeInfo.
 */
using System;
using SyncLib.DB;
using SyncLib.Event;
using SyncLib.Node;
using SyncLib.Node.Validate;
using IO;

namespace SyncLib.Archive
{
    public class IndexChange
    {
        public string Path { get; private set; }
        public string Parent { get; private set; }
        public NodeType NodeType { get; private set; }
        /// <summary>
        /// EventType is the only publicly settable property, and IndexChanges relies on that to
        /// overwrite the event type of an entry already held for the same path.
        /// </summary>
        public EventType EventType { get; set; }

        public IndexChange(INodeInfo nodeInfo, EventType eventType) : this(nodeInfo.Path, nodeInfo.Type, eventType)
        {
        }
        public IndexChange(IO.Path.IPath path, NodeType nodeType, EventType eventType)
        {
            Path = path.Relative;
            // A path whose Parent is null throws a NullReferenceException here.
            Parent = path.Parent.Relative;
            NodeType = nodeType;
            EventType = eventType;
        }
    }
}
