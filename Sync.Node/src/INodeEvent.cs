/*
 * Describes a change to one node: what kind of event, which sync path, and rename or suppression
 * flags.
 */
using Sync.Node;


namespace Sync.Node
{
	public interface INodeEvent 
	{	
		IO.INodeInfo Node
		{
			get;
			set;
		}

		SyncLib.DB.EventType EventType
		{
			get;
			set;
		}

		SyncLib.DB.SyncPathType SyncPathType
		{
			get;
			set;
		}

		bool IsRenameCandidate
		{
			get;
			set;
		}

		bool SkipEventCreation
		{
			get;
			set;
		}
	}
}
