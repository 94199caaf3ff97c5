/*
 * Replica events exception with message-only and message-plus-inner constructors, both forwarding
 * directly to the base class.
 */
using System;

namespace SyncLib.Event
{
   public class EventDataBaseAndCacheNotIdentical : ReplicaEventsException
   {
      public EventDataBaseAndCacheNotIdentical(string message) : base(message)
      {
      }

      public EventDataBaseAndCacheNotIdentical(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
