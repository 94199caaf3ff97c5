/*
 * Base record of one change event, holding its path, parent path, lookup key, kind of change and
 * node kind. The three constructors fill it by copying another event, by reading an IPath object,
 * or by taking a raw path string. The way PathKey is derived depends on which of these sources is
 * used.
 */
using IO.Path;
using SyncLib.DB.Models.Info;

namespace SyncLib.DB
{
    public abstract class EventInfo : IEventInfo
    {
        public string Path { get; set; }
        public string Parent { get; set; }
        public string PathKey { get; set; }

        public EventType EventType { get; set; }

        public IO.NodeType NodeType { get; set; }

        public EventInfo(IEventInfo info)
        {
            EventType = info.EventType;
            NodeType = info.NodeType;
            Path = info.Path;
            PathKey = info.PathKey;
            Parent = info.Parent;
        }
        public EventInfo(IPath path, EventType eventType, IO.NodeType nodeType)
        {
            EventType = eventType;
            NodeType = nodeType;
            Path = path.Relative;
            Parent = path.Parent.Relative;
            PathKey = path.Key;
        }
        /// <summary>
        /// Parent comes from PathHelper and PathKey is the lowercased path, e.g. "Docs/A.txt" gives
        /// the key "docs/a.txt".
        /// </summary>
        public EventInfo(string path, EventType eventType, IO.NodeType nodeType)
        {
            EventType = eventType;
            NodeType = nodeType;
            Path = path;
            Parent = IO.Path.PathHelper.GetParent(path);
            PathKey = path.ToLower();
        }
         
        public override string ToString()
        {
            return "Path[" + Path + "] ]  EventType[" + EventType.ToString() +
                    "]  NodeType[" + NodeType.ToString() + "] ";
        }
    }
}
