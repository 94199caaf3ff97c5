/*
 * Base exception for the replica events types; both constructors only forward to Exception.
 */
using System;

namespace SyncLib.Event
{
   public class ReplicaEventsException : Exception
   {
      public ReplicaEventsException(string message) : base(message)
      {
      }

      public ReplicaEventsException(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
