/*
 * Exception in the replica events family for one error case, with an optional inner cause handed
 * to the base exception.
 */
using System;

namespace SyncLib.Event
{
   public class EvenDbAndCacheMightMeIncorrectExceptions : ReplicaEventsException
   {
      public EvenDbAndCacheMightMeIncorrectExceptions(string message) : base(message)
      {
      }

      public EvenDbAndCacheMightMeIncorrectExceptions(string message, Exception inner) : base(message, inner)
      {
      }
   }
}
