using DB.Data.Connection;
using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.Event
{
   /// <summary>
   /// Mutable struct, so assigning it or passing it by value copies the fields; the dictionaries
   /// inside are still shared references.
   /// </summary>
   public struct EventHelperOverrideDesc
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
      /// Database connection info for the helper; unlike EventHelperOverrideDescNew, only this
      /// struct carries it.
      /// </summary>
      public IDbInfo DbInfo;
      /// <summary>
      /// dictionary, all processed events, use by helper, optionally...
      /// </summary>
      public Dictionary<string, DB.Models.Event> ProcessedEvents;
      /// <summary>
      /// New, updated and deleted events are each kept in a separate dictionary with string keys,
      /// so one key appears at most once per dictionary.
      /// </summary>
      public Dictionary<string, DB.Models.Event> NewEvents;
      public Dictionary<string, DB.Models.Event> UpdatedEvents;
      public Dictionary<string, DB.Models.Event> DeletedEvents;

      /// <summary>
      /// Internal, so only this assembly can fill it; EventHelperOverrideDescNew exposes the same
      /// field publicly.
      /// </summary>
      internal Dictionary<string, EventSyncTypeLink> DbEvents;
   }
}
