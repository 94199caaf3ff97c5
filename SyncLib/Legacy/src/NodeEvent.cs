/*
 * Mutable record of one sync event, pairing a node with the event type, the side it concerns and
 * two flags. Every member just holds what the constructor or setters store.
 */
using System;
using SyncLib.DB;

using IO;

namespace SyncLib
{
    public class NodeEvent : INodeEvent
        {
        public INodeInfo Node
            {
            get => _node;
            set => _node = value;
            }
        public EventType EventType
            {
            get => _eventType;
            set => _eventType = value;
            }
        public SyncPathType SyncPathType
            {
            get => _syncPathType;
            set => _syncPathType = value;
            }
        public Boolean IsRenameCandidate
            {
            get => _isRenameCandidate;
            set => _isRenameCandidate = value;
            }
        public Boolean SkipEventCreation
            {
            get => _skipEventCreation;
            set => _skipEventCreation = value;
            }
        private IO.INodeInfo _node;
        private SyncLib.DB.EventType _eventType;
        private SyncLib.DB.SyncPathType _syncPathType;
        private Boolean _isRenameCandidate;
        private Boolean _skipEventCreation;

        public NodeEvent(INodeInfo pNode, EventType pEventType, SyncPathType pSyncPathType, Boolean pIsRenameCandidate, Boolean pSkipEventCreation)
            {
            this._node = pNode;
            this._eventType = pEventType;
            this._syncPathType = pSyncPathType;
            this._isRenameCandidate = pIsRenameCandidate;
            this._skipEventCreation = pSkipEventCreation;
            }
        /// <summary>
        /// Short form for ordinary events: IsRenameCandidate and SkipEventCreation both start
        /// false.
        /// </summary>
        public NodeEvent(INodeInfo pNode, EventType pEventType, SyncPathType pSyncPathType) : this(pNode, pEventType, pSyncPathType, false, false)
            {
            }


        /// <summary>
        /// Prints as "[event type] relative path". The node must be set, since its path is read
        /// without a null check.
        /// </summary>
        public override String ToString()
            {
            return String.Format("[{0}] {1}", this._eventType, this._node.Path.Relative);
            }
        }
}
