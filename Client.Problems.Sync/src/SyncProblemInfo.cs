/*
 * A read-only description of a sync problem: its path, side, node type and whether a matching
 * event must exist.
 */
using IO;
using IO.Path;
using SyncLib.DB;

namespace Client.Problems.Sync {
    public class SyncProblemInfo {
        public IPath Path { get; private set; }
        public SyncPathType SyncDirection { get; private set; }
        public NodeType NodeType { get; private set; }
        /// <summary>
        /// The initializer is always overwritten by the constructor, whose parameter also defaults
        /// to true.
        /// </summary>
        public bool EventNeedsToExist { get; private set; } = true;

        public SyncProblemInfo(IPath path, SyncPathType syncDirection, NodeType nodeType, bool eventNeedsToExist = true) {
            Path = path;
            SyncDirection = syncDirection;
            NodeType = nodeType;
            EventNeedsToExist = eventNeedsToExist;
        }
    }
}
