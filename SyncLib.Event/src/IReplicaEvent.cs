using IO.Path;
using SyncLib.DB;
using IO;

namespace SyncLib.Event
{
   /// <summary>
   /// Describes a single replica change: its type, its path, and which kind of node it affects.
   /// </summary>
   public interface IReplicaEvent
   {
      ReplicaEventType EventType { get; set; }
      IPath Path { get; }
      SyncPathType SyncPathType { get; set; }
      NodeType NodeType { get; set; }

      // rename events could be simple events similar to the event
      // type "missed", so this event are fixed after store in the
      // database...
      bool IsRenameCandidate { get; set; }
   }
}
