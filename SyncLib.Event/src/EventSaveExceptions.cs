/*
 * Replica events exception whose two constructors forward the message and optional inner exception
 * to the base.
 */
using System;

namespace SyncLib.Event
{
   public class EventSaveExceptions : ReplicaEventsException
   {
      public EventSaveExceptions(string message) : base(message)
      {
      }

      public EventSaveExceptions(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
