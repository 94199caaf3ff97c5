/*
 * Replica events exception whose two constructors forward the message and optional inner exception
 * to the base.
 */
using System;

namespace SyncLib.Event
{
   public class EventLoadExceptions : ReplicaEventsException
   {
      public EventLoadExceptions(string message) : base(message)
      {
      }

      public EventLoadExceptions(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
