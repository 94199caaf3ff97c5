using SyncLib.DB.Models;

namespace SyncLib.Event
{
   public interface ICompareEvent
   {
      DB.Models.Event Event { get; }
      bool Negotiate { get; }
      bool IsConflict { get; }
      /// <summary>
      /// Force is the only settable flag here; the conflict state changes only through the Set
      /// methods.
      /// </summary>
      bool Force { get; set; }
      EventConflict ConflictTypes { get; }
      /// <summary>
      /// With this flag we might get syncing issues if
      /// two users sync simultaneous...
      /// </summary>
      bool IncompatibleCaseSensitivity { get; }

      /// <summary>
      /// One overload derives the conflict from a local and a remote event, the other sets the
      /// conflict types directly.
      /// </summary>
      void SetConflict(DB.Models.Event local, DB.Models.Event remote);
      void SetConflict(EventConflict conflictTypes);
      void SetIncompatibleCaseSensitivity();
      void ResolveConflict();
   }
}
