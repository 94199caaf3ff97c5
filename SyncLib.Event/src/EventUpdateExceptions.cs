/*
 * Replica events exception whose two constructors forward the message and optional inner exception
 * to the base.
 */
using System;

namespace SyncLib.Event
{
   public class EventUpdateExceptions : ReplicaEventsException
   {
      public EventUpdateExceptions(string message) : base(message)
      {
      }

      public EventUpdateExceptions(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
