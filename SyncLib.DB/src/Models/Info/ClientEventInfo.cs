/*
 * Describes a client-side sync event. EventInfo holds the path, event type and node type, and this
 * class adds direction, status, sync path type, recursion mode, priority and revert flags. The
 * path and string constructors set only the base fields, so SyncType stays LocalChange and the
 * rest keep their defaults (TwoWay, ToSync, RecursiveMode.None, false). The full constructor sets
 * every client field, and the copy constructor takes them from any IClientEventInfo.
 */
using IO.Path;
using SyncLib.DB;

namespace SyncLib.DB.Models.Info
{
    public class ClientEventInfo : EventInfo, IClientEventInfo
    {
        /// <summary>
        /// Initialized here so the two short constructors yield a local change; the full and copy
        /// constructors overwrite it.
        /// </summary>
        public SyncPathType SyncType { get; set; } = SyncPathType.LocalChange;

        public ClientEventInfo(IPath path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        public ClientEventInfo(IPath pPath, EventType pEventType, IO.NodeType pNodeType, SyncPathType pSyncPathType, SyncDirection pSyncDirection, SyncStatus pSyncStatus, RecursiveMode pRecursiveMode, bool pHighPriority, bool pRevert) : base(pPath, pEventType, pNodeType)
        {
            SyncType = pSyncPathType;
            SyncDirection = pSyncDirection;
            SyncStatus = pSyncStatus;
            RecursiveMode = pRecursiveMode;
            HighPriority = pHighPriority;
            Revert = pRevert;
        }

        public ClientEventInfo(string path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        /// <summary>
        /// The six client fields beyond IEventInfo are copied here one by one after the base
        /// constructor runs.
        /// </summary>
        public ClientEventInfo(IClientEventInfo evnetInfo) : base(evnetInfo)
        {
            SyncDirection = evnetInfo.SyncDirection;
            SyncStatus = evnetInfo.SyncStatus;
            SyncType = evnetInfo.SyncType;
            HighPriority = evnetInfo.HighPriority;
            Revert = evnetInfo.Revert;
            RecursiveMode = evnetInfo.RecursiveMode;
        }

        public SyncDirection SyncDirection { get; set; }

        public SyncStatus SyncStatus { get; set; }
        public bool HighPriority { get; set; }
        public RecursiveMode RecursiveMode { get; set; }

        public bool Revert { get; set; }

        /// <summary>
        /// Revert and RecursiveMode are left out of this text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " SyncDirection[" + SyncDirection.ToString() + "] SyncStatus[" + SyncStatus.ToString() + "] HighPriority[" + HighPriority.ToString() +
                "] SyncType[" + SyncType.ToString() + "]";
        }
    }
}
