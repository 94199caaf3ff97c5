/*
 * Replica events exception whose two constructors forward the message and optional inner exception
 * to the base.
 */
using System;

namespace SyncLib.Event
{
   public class EventSCreateExceptions : ReplicaEventsException
   {
      public EventSCreateExceptions(string message) : base(message)
      {
      }

      public EventSCreateExceptions(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
