/*
 * Client-side event info built on EventInfo, adding sync direction, status, path type, priority,
 * revert and recursion settings. The copy constructor lets the base copy the common fields, then
 * duplicates these from another IClientEventInfo; Event later reads them into its text columns.
 */
using IO.Path;
using IO;

namespace SyncLib.DB.Models.Info
{
    public class ClientEventInfo : EventInfo, IClientEventInfo
    {
        public SyncDirection SyncDirection { get; set; }
        public SyncStatus SyncStatus { get; set; }
        /// <summary>
        /// Defaults to LocalChange, so infos built without an explicit type count as local changes
        /// rather than the zero value FailedPath.
        /// </summary>
        public SyncPathType SyncType { get; set; } = SyncPathType.LocalChange;
        public bool HighPriority { get; set; }
        public bool Revert { get; set; }
        public RecursiveMode RecursiveMode { get; set; }

        public ClientEventInfo(IPath path,  EventType eventType,  NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        public ClientEventInfo(IPath pPath, EventType pEventType, NodeType pNodeType, SyncPathType pSyncPathType, SyncDirection pSyncDirection, SyncStatus pSyncStatus, RecursiveMode pRecursiveMode, bool pHighPriority, bool pRevert) :
               base(pPath, pEventType, pNodeType)
        {
        }

        public ClientEventInfo(string path, EventType eventType, NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        public ClientEventInfo(IClientEventInfo evnetInfo) : base(evnetInfo)
        {
            SyncDirection = evnetInfo.SyncDirection;
            SyncStatus = evnetInfo.SyncStatus;
            SyncType = evnetInfo.SyncType;
            HighPriority = evnetInfo.HighPriority;
            Revert = evnetInfo.Revert;
            RecursiveMode = evnetInfo.RecursiveMode;
        }

        /// <summary>
        /// Appends direction, status, priority and sync type to the base text; Revert and
        /// RecursiveMode are left out.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " SyncDirection[" + SyncDirection.ToString() + "] SyncStatus[" + SyncStatus.ToString() + "] HighPriority[" + HighPriority.ToString() + "] SyncType[" + SyncType.ToString() + "]";
        }
    }
}
