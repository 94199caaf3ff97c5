/*
 * Mutable event record pairing a node with its event type and sync path type. The two flags
 * default to false, and every property is a plain read/write backing field.
 */
using Sync.Node;
using SyncLib.DB;

namespace Sync.Node
{
	public class NodeEvent : INodeEvent
	{
		/// <summary>
		/// Stays null until a constructor or the setter supplies a node.
		/// </summary>
		IO.INodeInfo _node = null;
		SyncLib.DB.EventType _eventType;
		SyncLib.DB.SyncPathType _syncPathType;
		bool _isRenameCandidate = false;
		bool _skipEventCreation = false;

		
		public IO.INodeInfo Node
		{
			get {return _node;}
			set	{_node = value;}
		}

		public SyncLib.DB.EventType EventType
		{
			get {return _eventType;}
			set {_eventType = value;}
		}

		public SyncLib.DB.SyncPathType SyncPathType
		{
			get {return _syncPathType;}
			set {_syncPathType = value;}
		}

		public bool IsRenameCandidate
		{
			get {return _isRenameCandidate;}
			set {_isRenameCandidate = value;}
		}

		public bool SkipEventCreation
		{
			get {return _skipEventCreation;}
			set {_skipEventCreation = value;}
		}

		public NodeEvent(IO.INodeInfo pNode, SyncLib.DB.EventType pEventType, SyncLib.DB.SyncPathType pSyncPathType, bool pIsRenameCandidate, bool pSkipEventCreation)
		{
			_node = pNode;
			_eventType = pEventType;
			_syncPathType = pSyncPathType;
			_isRenameCandidate = pIsRenameCandidate;
			_skipEventCreation = pSkipEventCreation;
		}

		/// <summary>
		/// Shortcut for an event that is neither a rename candidate nor suppressed.
		/// </summary>
		public NodeEvent(IO.INodeInfo pNode, SyncLib.DB.EventType pEventType, SyncLib.DB.SyncPathType pSyncPathType): this(pNode, pEventType, pSyncPathType, false, false)
		{
		}

		public override string ToString() 
		{
			// Dereferences the node's path, so Node must be set before logging the event.
			return string.Format("[{0}] {1}", this._eventType, this._node.Path.Relative);
		}
	}
}
