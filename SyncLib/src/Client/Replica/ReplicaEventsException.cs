/*
 * Defines the exception types thrown by the replica event stores. All of them derive from
 * ReplicaEventsException, so a single handler can catch the whole family. Each type offers a
 * message-only constructor and a message-with-inner constructor. IgnoredEvents throws
 * EventSaveExceptions when reads, adds, creates or clear fail, and EventUpdateExceptions when
 * deletes or the child lookup fail.
 */
using System;
using System.Collections.Generic;
using SyncLib.DB.Models;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;
    /// <summary>
    /// Base type with no extra data; catching it covers every exception declared here.
    /// </summary>
    public class ReplicaEventsException : Exception
    {
        public ReplicaEventsException(string message)
            : base(message) { }
        public ReplicaEventsException(string message, Exception inner)
            : base(message, inner) { }
    }
    /// <summary>
    /// Carries the affected events along with the message. The namespace-level alias ties Event to
    /// SyncLib.DB.Models.Event.
    /// </summary>
    public class EventCancelExceptions : ReplicaEventsException
    {
        /// <summary>
        /// Holds the list reference passed in. Only the constructors can set it, and it is null if
        /// the caller passed null.
        /// </summary>
        public List<Event> Events { get; private set; }

        public EventCancelExceptions(string message, List<Event> events)
            : base(message)
        {
            Events = events;
        }

        public EventCancelExceptions(string message, List<Event> events, Exception inner)
            : base(message, inner)
        {
            Events = events;
        }

    }
    /// <summary>
    /// This and the following types add nothing beyond a distinct type that catch clauses can tell
    /// apart.
    /// </summary>
    public class EvenDbAndCacheMightMeIncorrectExceptions : ReplicaEventsException
    {
        public EvenDbAndCacheMightMeIncorrectExceptions(string message)
                : base(message)
        {

        }
        public EvenDbAndCacheMightMeIncorrectExceptions(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
    public class EventDataBaseAndCacheNotIdentical : ReplicaEventsException
    {
        public EventDataBaseAndCacheNotIdentical(string message)
            : base(message) { }
        public EventDataBaseAndCacheNotIdentical(string message, Exception inner)
            : base(message, inner) { }
    }
    public class EventLoadExceptions : ReplicaEventsException
    {
        public EventLoadExceptions(string message)
            : base(message) { }
        public EventLoadExceptions(string message, Exception inner)
            : base(message, inner) { }
    }
    /// <summary>
    /// Thrown by IgnoredEvents for failed reads, adds, creates and clear.
    /// </summary>
    public class EventSaveExceptions : ReplicaEventsException
    {
        public EventSaveExceptions(string message)
             : base(message) { }
        public EventSaveExceptions(string message, Exception inner)
            : base(message, inner) { }
    }
    public class EventSCreateExceptions : ReplicaEventsException
    {
        public EventSCreateExceptions(string message)
            : base(message) { }
        public EventSCreateExceptions(string message, Exception inner)
            : base(message, inner) { }
    }
    /// <summary>
    /// Thrown by IgnoredEvents for failed deletes and child lookups, with the repository exception
    /// as inner.
    /// </summary>
    public class EventUpdateExceptions : ReplicaEventsException
    {
        public EventUpdateExceptions(string message)
            : base(message) { }
        public EventUpdateExceptions(string message, Exception inner)
            : base(message, inner) { }
    }
}
