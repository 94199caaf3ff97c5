using SyncLib.DB.Models.Info;
using IO;
using IO.Path;

namespace SyncLib.DB
{
    /// <summary>
    /// The description of an event
    /// </summary>
    public abstract class EventInfo : IEventInfo
    {
        /// <summary>
        /// The Path of the change
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The Parent of the change
        /// </summary>
        public string Parent { get; set; }


        /// <summary>
        /// Primary Key
        /// </summary>
        public string PathKey { get; set; }

        /// <summary>
        /// The Eventtype (DataUpdated,Deleted,New)
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// The NodeType of the change (File,Directory)
        /// </summary>
        public NodeType NodeType { get; set; }

      
        /// <summary>
        /// Constructor used by the service host
        /// </summary>
        /// <param name="info">The IEventInfo the fileeventhandler is generating</param>
        public EventInfo(IEventInfo info)
        {
            // Copies the five common fields one by one; any extra state on the source info is not
            // carried over.
            this.EventType = info.EventType;
            NodeType = info.NodeType;
            Path = info.Path;
            PathKey = info.PathKey;
            Parent = info.Parent;
        }

       

        /// <summary>
        /// Used by the service host
        /// </summary>
        /// <param name="path">The IPath</param>
        /// <param name="eventType">The EventType</param>
        /// <param name="nodeType">The NodeType</param>
        public EventInfo(IPath path, EventType eventType, NodeType nodeType)
        {
            // Keeps the relative path as given, and takes Parent and PathKey from the IPath, so
            // the key follows whatever casing rule IPath.Key applies.
            this.EventType = eventType;
            NodeType = nodeType;
            Path = path.Relative;
            Parent = path.Parent.Relative;
            PathKey = path.Key;
        }

        /// <summary>
        /// Used by the service host
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="eventType">The EventType</param>
        /// <param name="nodeType">The NodeType</param>
        public EventInfo(string path, EventType eventType, NodeType nodeType)
        {
            // When only a string is given, the parent is worked out by PathHelper and the key is
            // the lower-cased path, so "Docs/A.txt" gets the key "docs/a.txt".
            this.EventType = eventType;
            NodeType = nodeType;
            Path = path;
            Parent = PathHelper.GetParent(path);
            // ToLower uses the current culture, so the same path can give different keys on
            // machines with different culture settings.
            PathKey = path.ToLower();
        }

        
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>The stringrepresentation</returns>
        public override string ToString()
        {
            return "Path[" + Path + "] ]  EventType[" + EventType.ToString() + "]  NodeType[" + NodeType.ToString() + "] ";
        }
    }
}
