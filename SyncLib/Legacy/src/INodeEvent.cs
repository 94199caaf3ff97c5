/*
 * Contract for a sync event: the node affected, what happened to it, which side it concerns, and
 * two flags.
 */
using SyncLib.DB;
using IO;

namespace SyncLib
{
    public interface INodeEvent
        {
        INodeInfo Node { get; set; }
        EventType EventType { get; set; }
        SyncPathType SyncPathType { get; set; }
        bool IsRenameCandidate { get; set; }
        bool SkipEventCreation { get; set; }
        }
}
