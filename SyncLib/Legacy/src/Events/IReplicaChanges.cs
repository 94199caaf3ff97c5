/*
 * Declares operations on stored DB.Models.Event records: saving, creating, updating, handling,
 * looking up and deleting them. A NodeEventsHandled event carries the node events involved. The
 * delete methods return a list of events rather than a count or a bool. The contract also includes
 * cancellation by token and disposal.
 */
using IO.Path;
using Logging;
using Messaging.Enum;
using DornevioLibrsync;
using DornevioLibrsync.DornevioFile;
using SyncLib.Archive;
using System.Collections.Generic;
using System.IO.Abstractions;
using SyncLib.DB;
using SyncLib.Messaging.Replica.Request;
using SyncLib.Node;
using SyncLib.DB.Models;
using SyncLib.Filter;
using SyncLib.Virusscan;
using SyncLib.Queue;
using SyncLib.Indexing;
using System;
using SyncLib.Cancellation;
using IO;

namespace SyncLib.Events
{
    public interface IReplicaChanges : ICancellableByToken, IDisposable
    {
        event EventHandler<NodeEventsHandledEventArgs> NodeEventsHandled;
        bool NotifyEventChanges { get; set; }

        List<DB.Models.Event> SaveEvents(List<DB.Models.Event> events);
        void UpdateEvents(List<DB.Models.Event> events);
        void HandleEvents(List<DB.Models.Event> events);
        /// <summary>
        /// Unlike the other HandleEvents overload, which returns nothing, this one takes INodeEvent
        /// values and returns an IEnumerable. That result may be lazily evaluated, so enumerate it
        /// before relying on anything it does.
        /// </summary>
        IEnumerable<DB.Models.Event> HandleEvents(List<INodeEvent> nodeEvents);
        bool DeleteEventIfExistsWithType(string pRelativePath, EventType pEventType);
        bool DeleteEvent(string pRelativePath);
        List<DB.Models.Event> CreateEvents(List<DB.Models.Event> events, bool pUpdateIfExists);
        /// <summary>
        /// Both lookups take a List&lt;string&gt;, one of paths and one of path keys. The lists
        /// have the same type, so the compiler will not catch a swapped argument.
        /// </summary>
        List<DB.Models.Event> GetEventsFormPaths(List<string> paths);
        List<DB.Models.Event> GetEventsFormPathKeys(List<string> pathsKeys);
        List<DB.Models.Event> DeleteEventsWithRecursiveMode(RecursiveMode recursiveMode);
        List<DB.Models.Event> DeleteEventsBySyncStatus(SyncStatus pSyncStatus);
        List<DB.Models.Event> DeleteEventsBySyncType(SyncPathType syncType);
        List<DB.Models.Event> DeleteEventsRecursive(string relativePath);
        List<DB.Models.Event> DeleteEventsRecursiveBySyncType(string relativePath, SyncPathType syncType);
        List<DB.Models.Event> DeleteEventsByPathAndSyncStatus(string pRelativePath, SyncStatus pSyncStatus);
    }
}
