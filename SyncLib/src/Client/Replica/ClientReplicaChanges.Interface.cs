/*
 * Declares the contract for managing stored event records. It covers saving, updating and handling
 * events, creating them from client event info, deleting them by path, status, sync type or
 * recursive mode, and moving entries between events and ignores by path key or by regex. Two
 * structs carry the collections of processed, new, updated and deleted events keyed by string,
 * together with the change callback and the notify flag.
 */
using SyncLib.DB.Models.Info;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using DB.Data.Connection;
using IO.Path;
using DaldeNor;
using Sync;
using Sync.Archive;
using SyncLib.Archive;
using SyncLib.DB;
using SyncLib.DB.Models;
using Sync.Replica;
using Sync.Node;
using DB;
using IO;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    /// <summary>
    /// Also inherits cancellation by token from ICancellableByToken.
    /// </summary>
    public interface IClientReplicaChanges : ICancellableByToken
    {
        event EventHandler<NodeEventsHandledEventArgs> NodeEventsHandled;


        bool NotifyEventChanges { get; set; }


        List<Event> SaveEvents(List<Event> events);

        void UpdateEvents(List<Event> events);

        void HandleEvents(List<Event> events);

        /// <summary>
        /// Unlike the void overload above, this one takes node events and returns Event records.
        /// </summary>
        IEnumerable<Event> HandleEvents(List<INodeEvent> nodeEvents);

        bool DeleteEventIfExistsWithType(string pRelativePath, SyncLib.DB.EventType pEventType);

        bool DeleteEvent(string pRelativePath);

        List<Event> CreateEvents(List<Event> events, bool pUpdateIfExists);


        /// <summary>
        /// The second list takes path keys rather than paths; the two are distinct kinds of string,
        /// matching the pathKeys parameters of the move methods below.
        /// </summary>
        List<Event> GetEventsFormPaths(List<string> paths);

        List<Event> GetEventsFormPathKeys(List<string> pathsKeys);

        List<Event> DeleteEventsWithRecursiveMode(RecursiveMode recursiveMode);

        List<Event> DeleteEventsBySyncStatus(SyncStatus pSyncStatus);

        List<Event> DeleteEventsBySyncType(SyncPathType syncType);

        List<Event> DeleteEventsRecursive(string relativePath);

        List<Event> DeleteEventsRecursiveBySyncType(string relativePath, SyncPathType syncType);

        List<Event> DeleteEventsByPathAndSyncStatus(string pRelativePath, SyncStatus pSyncStatus);

        bool DeleteEvent(Event pEvent);


        Event CreateEvent(string path, IClientEventInfo info);

        Event CreateEvent(IPath pPath, IClientEventInfo pClientEventInfo, bool pUpdateIfExists);

        Event CreateEvent(IReplicaEvent replicaEvent, SyncLib.DB.EventType eventType, NodeType nodeType);

        List<Event> CreateEvents(List<IClientEventInfo> infoList, bool pUpdateIfExists);

        List<Event> CreateEvents(List<string> path, IClientEventInfo info, bool pUpdateIfExists);

        List<Event> AddEvents(IEnumerable<KeyValuePair<string, IClientEventInfo>> eventDescriptions, Dictionary<string, Event> excludeEvents);


        void MoveFromEventsToIgnores(IEnumerable<string> pathKeys);


        /// <summary>
        /// Regex counterparts of the path-key moves: each string is a pattern, not a path key.
        /// </summary>
        void MoveFromEventsToIgnoresRegex(IEnumerable<string> regexList);


        void MoveFromIgnoresToEvents(IEnumerable<string> pathKeys);


        void MoveFromIgnoresToEventsRegex(IEnumerable<string> regexList);
    }


    /// <summary>
    /// Mutable struct holding dictionary references, so copying it copies only those references and
    /// every copy shares the same dictionaries.
    /// </summary>
    public struct EventHelperOverrideDesc
    {
        public EventChanges EventChanged;
        public bool NotifyEventChanges;
        public IDbInfo DbInfo;
        public Dictionary<string, Event> ProcessedEvents;
        public Dictionary<string, Event> NewEvents;
        public Dictionary<string, Event> UpdatedEvents;
        public Dictionary<string, Event> DeletedEvents;
        /// <summary>
        /// Internal, unlike its counterpart in EventHelperOverrideDescNew, so only code in this
        /// assembly can read or set DbEvents here.
        /// </summary>
        internal Dictionary<string, EventSyncTypeLink> DbEvents;
    }

    /// <summary>
    /// Same fields as EventHelperOverrideDesc, except that DbInfo is absent and DbEvents is public.
    /// </summary>
    public struct EventHelperOverrideDescNew
    {
        public EventChanges EventChanged;
        public bool NotifyEventChanges;
        public Dictionary<string, Event> ProcessedEvents;
        public Dictionary<string, Event> NewEvents;
        public Dictionary<string, Event> UpdatedEvents;
        public Dictionary<string, Event> DeletedEvents;
        public Dictionary<string, EventSyncTypeLink> DbEvents;
    }

}
