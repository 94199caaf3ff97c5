using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.Event
{
   /// <summary>
   /// Same fields as EventHelperOverrideDesc but without DbInfo, and with DbEvents public; it is
   /// also a struct, so it is copied on assignment.
   /// </summary>
   public struct EventHelperOverrideDescNew
   {
      /// <summary>
      /// event change type for notify, only if pNotifyEventChanges
      /// set...
      /// </summary>
      public EventChanges EventChanged;
      /// <summary>
      /// notify events changes...
      /// </summary>
      public bool NotifyEventChanges;
      /// <summary>
      /// dictionary, all processed events, use by helper, optionally...
      /// </summary>
      public Dictionary<string, DB.Models.Event> ProcessedEvents;
      public Dictionary<string, DB.Models.Event> NewEvents;
      public Dictionary<string, DB.Models.Event> UpdatedEvents;
      public Dictionary<string, DB.Models.Event> DeletedEvents;
      /// <summary>
      /// Public here, so callers outside the assembly can supply the database events.
      /// </summary>
      public Dictionary<string, EventSyncTypeLink> DbEvents;
   }
}
