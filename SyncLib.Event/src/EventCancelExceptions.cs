/*
 * Replica events exception that also carries the events involved. Each constructor stores the list
 * it is given as is, with no copy and no null check.
 */
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;

namespace SyncLib.Event
{
   public class EventCancelExceptions : ReplicaEventsException
   {
      public List<DB.Models.Event> Events { get; private set; }

      public EventCancelExceptions(string message, List<DB.Models.Event> events) : base(message)
      {
         Events = events;
      }

      public EventCancelExceptions(string message, List<DB.Models.Event> events, Exception inner) : base(message, inner)
      {
         Events = events;
      }
   }
}
