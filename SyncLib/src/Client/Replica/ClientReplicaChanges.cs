/*
 * Keeps a workspace's pending sync events in two stores: the replica event store, and a separate
 * store for events whose paths the ignore filter rejects. Incoming batches from HandleEvents,
 * SaveEvents or UpdateEvents first absorb earlier unhandled events. They are then split by the
 * ignore filter, cut into chunks of 10000 and merged per path with stored events through
 * EventHelperOverrideNew before adds, removals and updates are written. The Create and Delete
 * methods write events directly and send ignored paths to the ignored store. Their changes are
 * announced through the static EventChanged under the workspace name. Cancellation waits until
 * every batch in progress has left pendingSavesAndUpdates.
 */
using Ignores;
using IO;
using IO.Path;
using Logging;
using Sync.Archive;
using Sync.Node;
using Sync.Replica;
using SyncLib.Client.DB;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.EventSupply;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldeNor;


namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;
    /// <summary>
    /// Cancellation is cooperative: the merge loops call ThrowWhenCancelled for each event, and
    /// DoCancel confirms only after in-flight SaveEvents and UpdateEvents calls have finished.
    /// </summary>
    public class ClientReplicaChanges : CancellableByToken, IClientReplicaChanges
    {
        private readonly string WorkspaceName;
        /// <summary>
        /// Static, so every instance in the process publishes to the same EventChanges object;
        /// subscribers tell workspaces apart by the WorkspaceName passed with each notification.
        /// </summary>
        public static EventChanges EventChanged { get; private set; } = new EventChanges();
        private readonly IIgnoreFilter ignoreFilter;
        private readonly IIgnoredEvents ignoredEvents;
        private readonly IUnhandledEvents unhandledEvents;
        private readonly IClientEventFactory clientEventFactory = new ClientEventFactory();
        private readonly IClientReplicaEvents clientReplicaEvents;
        private bool creatingEvents { get; set; } = true;
        /// <summary>
        /// When false, store writes still happen but InvokeEventChanges and InvokeEventDeletes send
        /// nothing; the value is also handed to each EventHelperOverrideNew.
        /// </summary>
        public bool NotifyEventChanges { get; set; } = true;
        private bool disposed = false;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Keyed by a Guid made per SaveEvents or UpdateEvents call; an entry exists only while
        /// that call runs, which is what DoCancel polls on.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, List<Event>> pendingSavesAndUpdates = new ConcurrentDictionary<Guid, List<Event>>();

        public ClientReplicaChanges(IClientReplicaEvents clientReplicaEvents, IIgnoreFilter ignoreFilter, IIgnoredEvents ignoredEvents, IUnhandledEvents unhandledEvents, string WorkspaceName)
        {
            this.ignoredEvents = ignoredEvents;
            this.WorkspaceName = WorkspaceName;
            this.clientReplicaEvents = clientReplicaEvents;
            this.unhandledEvents = unhandledEvents;
            this.ignoreFilter = ignoreFilter;
        }
        public void HandleEvents(List<Event> events)
        {
            creatingEvents = true;
            SaveEvents(events);
            creatingEvents = false;
        }
        /// <summary>
        /// Loads the stored events for the chunk's paths that are not currently syncing, merges the
        /// chunk into them, writes the outcome to the replica store and returns the updated events
        /// followed by the new ones.
        /// </summary>
        protected List<Event> CreateEventsBundled(List<Event> pEvents) {
            Dictionary<string, EventSyncTypeLink> dbEvents = new Dictionary<string, EventSyncTypeLink>();
            Dictionary<string, Event> processedEvents = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToSave = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToDelete = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToUpdate = new Dictionary<string, Event>();
            List<string> pathkeys = pEvents.Select(e => e.Path).ToList();

            foreach (Event evnt in clientReplicaEvents.GetNotSyncingEvents(pathkeys)) {
                // A cancel here raises EventCancelExceptions carrying the chunk; SaveEvents and
                // UpdateEvents catch it and store their batch as unhandled for the next call.
                ThrowWhenCancelled(pEvents);
                // A path can hold one stored event per sync type, so the first event for a path
                // creates the link and later ones with another sync type are added to it.
                if (!dbEvents.ContainsKey(evnt.Path)) {
                    dbEvents.Add(evnt.Path, new EventSyncTypeLink(evnt.GetSyncType(), evnt));
                } else {
                    dbEvents[evnt.Path].Add(evnt.GetSyncType(), evnt);
                }
            }
            
            // The dictionaries are filled in place through ref; processedEvents is reassigned
            // because the helper may hand back its own dictionary.
            processedEvents = AddEventToCorrectLists(pEvents, ref dbEvents, ref processedEvents, ref eventsToSave, ref eventsToDelete, ref eventsToUpdate);
            List<Event> saves = eventsToSave.Select(e => e.Value).ToList();
            List<Event> deletes = eventsToDelete.Select(e => e.Value).ToList();
            List<Event> updates = eventsToUpdate.Select(e => e.Value).ToList();

            // New events are added and existing ones updated (the two calls were crossed over, so new events were
            // never stored). Both lists are still announced together below.
            clientReplicaEvents.AddRange(saves);
            clientReplicaEvents.RemoveRange(deletes);
            clientReplicaEvents.UpdateRange(updates);
            // Updates come first in the result, then saves: with 2 updates and 3 saves the
            // returned and announced list has 5 events, the 2 updates first.
            updates.AddRange(saves);
            InvokeEventChanges(updates);
            return updates;
        }
        /// <summary>
        /// Runs every incoming event through EventHelperOverrideNew, which decides whether it
        /// creates, replaces or deletes an event. The result dictionaries are keyed by path and sync
        /// type, the processed events by path only, so a later result overwrites an earlier one.
        /// </summary>
        protected Dictionary<string, Event> AddEventToCorrectLists(List<Event> pEvents, ref Dictionary<string, EventSyncTypeLink> dbEvents, ref Dictionary<string, Event> processedEvents, ref Dictionary<string, Event> eventsToSave, ref Dictionary<string, Event> eventsToDelete, ref Dictionary<string, Event> eventsToUpdate)
        {
            foreach (Event evnt in pEvents) {
                ThrowWhenCancelled(pEvents);
                try {
                    // A new helper is built per event over the same dictionaries, so the decision
                    // for a later event in the chunk can see what earlier ones produced.
                    EventHelperOverrideNew helper = new EventHelperOverrideNew(new EventHelperOverrideDescNew() {
                        EventChanged = EventChanged,
                        NotifyEventChanges = NotifyEventChanges,
                        ProcessedEvents = processedEvents,
                        UpdatedEvents = eventsToUpdate,
                        DeletedEvents = eventsToDelete,
                        NewEvents = eventsToSave,
                        DbEvents = dbEvents,
                    });
                    EventHelperOverrideResult res = helper.OverrideEventIfRequired(evnt);
                    processedEvents = helper.ProcessedEvents;

                    // Deletions and in-place updates are only queued for events that already exist
                    // in the store; results that touch only this batch need no store call.
                    // A path can hold one event per sync type, so these lists are keyed by both.
                    if (res.Deleted != null && res.IsDatabaseEvent) {
                        // The key concatenates the path with the sync type's name, e.g.
                        // "docs/a.txt" at LocalChange gives "docs/a.txtLocalChange", so a second
                        // result for the same pair replaces the first.
                        eventsToDelete[res.Deleted.Path + res.Deleted.GetSyncType()] = res.Deleted;
                    }
                    
                    if (res.Updated != null && res.IsDatabaseEvent) {
                        eventsToUpdate[res.Updated.Path + res.Updated.GetSyncType()] = res.Updated;
                    } else if (res.Updated != null && eventsToSave.ContainsKey(res.Updated.Path + res.Updated.GetSyncType())) {
                        eventsToSave[res.Updated.Path + res.Updated.GetSyncType()] = res.Updated;
                    }
                    
                    if (res.New != null) {
                        eventsToSave[res.New.Path + res.New.GetSyncType()] = res.New;
                    }

                    Event evnt2 = res.GetProcessedEvent();
                    // Results marked NothingToDo leave processedEvents untouched; otherwise the
                    // processed event takes the path's slot, replacing any earlier one.
                    if (!res.NothingToDo) {
                        if (!processedEvents.ContainsKey(evnt2.Path)) {
                            processedEvents.Add(evnt2.Path, evnt2);
                        } else {
                            processedEvents[evnt2.Path] = evnt2;
                        }
                    }
                } catch (Exception ex) {
                    log.Info($"An exception occurred while creating an event for path: \"{evnt.Path}\"\n  --> {ex.Message}", ex);
                    log.Debug("[EVENT HELPER][EXCEPTION][NOT IN ARCHIVE] " + evnt.ToString());
                }
            }
            return processedEvents; 
        }
        /// <summary>
        /// Both lookups go through the same path-key query, so passing relative paths here matches
        /// only where they equal the stored path keys.
        /// </summary>
        public List<Event> GetEventsFormPaths(List<string> paths) {
            return clientReplicaEvents.GetAllByPathKeys(paths);
        }
        public List<Event> GetEventsFormPathKeys(List<string> pathsKeys) {
            return clientReplicaEvents.GetAllByPathKeys(pathsKeys);
        }
        /// <summary>
        /// Each Delete variant removes from the replica store first and then announces exactly the
        /// events the store reports as removed.
        /// </summary>
        public List<Event> DeleteEventsBySyncType(SyncPathType PSyncType) {
            var deletedEvents = clientReplicaEvents.Delete(PSyncType);
            InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }
        public List<Event> DeleteEventsRecursiveBySyncType(string relativePath, SyncPathType syncType) {
            // A null or empty path means the whole workspace, so every event of that sync type is
            // deleted instead of a subtree.
            if (string.IsNullOrEmpty(relativePath)) {
                return DeleteEventsBySyncType(syncType);
            } else {
                List<Event> deletedEvents = clientReplicaEvents.DeleteRecursive(relativePath, syncType);
                InvokeEventDeletes(deletedEvents);
                return deletedEvents;
            }
        }
        public List<Event> DeleteEventsWithRecursiveMode(RecursiveMode recursiveMode)
        {
            List<Event> deletedEvents = clientReplicaEvents.Delete(recursiveMode);
            InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }
        public List<Event> DeleteEventsBySyncStatus(SyncStatus pSyncStatus) {
            var deletedEvents = clientReplicaEvents.Delete(pSyncStatus);
            InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }
        public List<Event> DeleteEventsByPathAndSyncStatus(string pRelativePath, SyncStatus pSyncStatus)
        {
            var deletedEvents = clientReplicaEvents.Delete(pRelativePath, pSyncStatus);
            // Writes one console line per removed event, in addition to the deletion notice below.
            foreach (Event ev in deletedEvents) {
                Console.WriteLine("ReplicaChanges.DeleteEventsByPathAndSyncStatus - FOR PATH [" + pRelativePath + "] - has eventtype [" + ev.EventType + "]");
            }
            InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }
        public bool DeleteEvent(Event pEvent) {
            var success = clientReplicaEvents.Delete(pEvent);
            // The deletion is announced only when the store reports success, so a missing event
            // produces no notice.
            if (success) InvokeEventDeletes(new List<Event> { pEvent });
            return success;
        }
        /// <summary>
        /// The saved events of every chunk are returned together.
        /// </summary>
        public IEnumerable<Event> HandleEvents(List<INodeEvent> nodeEvents)
        {
            creatingEvents = true;
            List<Event> events = new List<Event>();
            if (nodeEvents.Count > 0)
            {
                // Node events flagged SkipEventCreation are dropped from the caller's list itself
                // before any event is built.
                nodeEvents.RemoveAll(ne => ne.SkipEventCreation);
            }
            // 25000 node events give chunks of 10000, 10000 and 5000, each passed separately to
            // SaveEvents, so the unhandled events are pulled in by the first chunk's call.
            var eventChunks = nodeEvents.ChunkList(10000);
            foreach (var chunk in eventChunks)
            {
                List<Event> processedEvents = new List<Event>();
                foreach (var evnt in chunk) {
                    // Every node event becomes a client event from the node's path, event type and
                    // node type, with fixed status, direction, sync type and priority.
                    var eventInfo = clientEventFactory.Create(evnt.Node.Path, evnt.EventType, evnt.Node.Type);
                    eventInfo.SyncStatus = SyncStatus.None; // was Idle, which nothing reads; the merge rules (EventHelperOverrideNew) merge only events at None
                    eventInfo.SyncDirection = SyncDirection.UploadToClient;
                    eventInfo.SyncType = SyncPathType.LocalChange; // was the node event's origin (Root, Directory, CHILD, Model), which no handler reads
                    eventInfo.HighPriority = false;
                    processedEvents.Add(new Event(eventInfo));
                }
                events.AddRange(SaveEvents(processedEvents));
            }
            creatingEvents = false;
            return events;
        }
        /// <summary>
        /// Merges a batch into the replica store and returns the saved and updated events; on
        /// failure it returns those from chunks finished before the failure.
        /// </summary>
        public List<Event> SaveEvents(List<Event> events) {
            Guid guid = Guid.NewGuid();
            List<Event> processedEvents = new List<Event>();
            try {
                try {
                    IEnumerable<Event> unhandledevents = unhandledEvents.GetAll().Select(e => e.ToEvent());
                    // The caller's list is extended in place, and the unhandled store is cleared
                    // right away, so these events now live only in this batch until it is saved or
                    // stored back.
                    events.AddRange(unhandledevents);
                    unhandledEvents.ClearAllUnhandledEvents();
                } catch (Exception ex) {
                    log?.Error("Failed to get all unhandled events before saving", ex);
                }

                //Track pending saves so that on cancel we can wait until all, that hit the database, are in our local database.
                pendingSavesAndUpdates.TryAdd(guid, events);
                
                // events now refers to the filtered list, so if anything throws after this point
                // only the non-ignored events are stored back as unhandled.
                events = ignoreFilter.Filter(events, e => e.Path, out var removedEvents);
                // The guard is needed because Aggregate throws on an empty sequence.
                if (events.Count > 0) {
                    log?.Debug("[EVENT HELPER][FILE_SYSTEM_CHANGES][NOT IN ARCHIVE] " + events.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b));
                }
                var eventChunks = events.ChunkList(10000);
                foreach (var chunk in eventChunks) {
                    processedEvents.AddRange(CreateEventsBundled(chunk));
                }
                // Ignored events go through the same merge, against the ignored store, in the same
                // chunk size.
                var removedEventChunks = removedEvents.ChunkList(10000);
                foreach (var chunk in removedEventChunks) {
                    CreateIgnoredEventsBundled(chunk);
                }
                return processedEvents;
            } catch (System.Exception) {
                // Covers cancellation and store failures alike: with three chunks and a cancel
                // during the third, the first two are already written and the whole batch is still
                // stored as unhandled.
                unhandledEvents.Create(events);
            } finally {
                // Removing the entry in finally is what lets a waiting DoCancel return, even after
                // a failure.
                pendingSavesAndUpdates.TryRemove(guid, out _);
            }
            return processedEvents;
        }
        /// <summary>
        /// Kept events are copied into new ClientEventInfo objects with status None and normal
        /// priority, keeping parent, path key, revert flag, direction and sync type; ignored ones
        /// go to the ignored store without any merge.
        /// </summary>
        public List<Event> CreateEvents(List<Event> events, bool pUpdateIfExists)
        {
            var filteredElems = ignoreFilter.Filter(events, e => e.Path, out var ignoredElems);
            if (ignoredElems.Count > 0)
            {
                ignoredEvents.Create(ignoredElems);
            }
            // An all-ignored or empty list returns early, so the store is not called and nothing
            // is announced.
            if (filteredElems.Count == 0) return new List<Event>();

            var eventInfos = filteredElems.Select(e =>
            {
                var eventInfo = new ClientEventInfo(e.Path, e.GetEventType(), e.GetNodeType())
                {
                    Parent = e.Parent,
                    PathKey = e.PathKey,
                    Revert = e.IsRevertEvent,
                    HighPriority = false,
                    SyncStatus = SyncStatus.None,
                    SyncDirection = e.GetSyncDirection(),
                    SyncType = e.GetSyncType(),
                };
                return (IEventInfo)eventInfo;
            }).ToList();

            var changes = clientReplicaEvents.Create(eventInfos, pUpdateIfExists);
            if (changes.Count > 0)
            {
                InvokeEventChanges(changes);
            }
            return changes;
        }
        public Event CreateEvent(IReplicaEvent replicaEvent, EventType eventType, NodeType nodeType)
        {
            var eventInfo = clientEventFactory.Create(replicaEvent.Path, eventType, nodeType);
            eventInfo.SyncStatus = SyncStatus.None;
            eventInfo.SyncDirection = SyncDirection.UploadToClient;
            eventInfo.SyncType = replicaEvent.SyncPathType;
            eventInfo.HighPriority = false;
            // The ignore filter checks the full path while the store receives the relative one; a
            // null result from the store is returned but not announced.
            if (!ignoreFilter.Filter(eventInfo.Path))
            {
                var newEvent = clientReplicaEvents.Create(replicaEvent.Path.Relative, eventInfo);
                if (newEvent != null)
                {
                    InvokeEventChanges(new List<Event> { newEvent });
                }
                return newEvent;
            }
            else
            {
                ignoredEvents.Create(new Event(eventInfo));
                return null;
            }
        }
        public Event CreateEvent(string path, IClientEventInfo info)
        {
            // Same flow as above with a caller-built info: an ignored path is recorded in the
            // ignored store and null is returned.
            if (!ignoreFilter.Filter(path))
            {
                var newEvent = clientReplicaEvents.Create(path, info);
                if (newEvent != null)
                {
                    InvokeEventChanges(new List<Event> { newEvent });
                }
                return newEvent;
            }
            else
            {
                ignoredEvents.Create(new Event(info));
                return null;
            }
        }
        public Event CreateEvent(IPath pPath, IClientEventInfo pClientEventInfo, bool pUpdateIfExists = true)
        {
            // Filters on the path's relative form; pUpdateIfExists is passed through to the store.
            if (!ignoreFilter.Filter(pPath, e => e.Relative))
            {
                var newEvent = clientReplicaEvents.Create(pPath, pClientEventInfo, pUpdateIfExists);
                if (newEvent != null)
                {
                    InvokeEventChanges(new List<Event> { newEvent });
                }
                return newEvent;
            }
            else
            {
                ignoredEvents.Create(new Event(pClientEventInfo));
                return null;
            }
        }
        public List<Event> CreateEvents(List<string> paths, IClientEventInfo info, bool pUpdateIfExists = true)
        {
            var filteredElems = ignoreFilter.Filter(paths, out var ignoredElems);
            // Ignored paths are recorded only when info is given; with a null info they are
            // dropped without a trace.
            if (ignoredElems.Count > 0 && info != null)
            {
                ignoredEvents.Create(ignoredElems, info);
            }
            if (filteredElems.Count == 0) return new List<Event>();

            var changes = clientReplicaEvents.Create(filteredElems, info, pUpdateIfExists);
            if (changes.Count > 0)
            {
                InvokeEventChanges(changes);
            }
            return changes;
        }
        public List<Event> CreateEvents(List<IClientEventInfo> infoList, bool pUpdateIfExists)
        {
            // Filtering runs on the paths, then infos are matched back by path, and the ignored
            // infos are removed from the caller's list itself.
            var remainingpaths = ignoreFilter.Filter(infoList.Select(e => e.Path).ToList(), out var removedPaths);
            var removedInfo = infoList.Where(e => removedPaths.Contains(e.Path)).ToList();
            infoList.RemoveAll(e => !remainingpaths.Contains(e.Path));

            if (removedPaths.Count > 0)
            {
                ignoredEvents.Create(removedInfo);
            }
            if (infoList.Count == 0) return new List<Event>();

            var changes = clientReplicaEvents.Create(infoList, pUpdateIfExists);
            if (changes.Count > 0)
            {
                InvokeEventChanges(changes);
            }
            return changes;
        }
        public List<Event> AddEvents(IEnumerable<KeyValuePair<string, IClientEventInfo>> eventDescriptions, Dictionary<string, Event> excludeEvents)
        {
            // ToDictionary throws if two descriptions share a key, before any filtering or store
            // call.
            var eventInfos = eventDescriptions.ToDictionary(k => k.Key, v => v.Value);
            eventDescriptions = ignoreFilter.Filter(eventInfos, d => d.Key, out var ignoredEventDescriptions);
            if (ignoredEventDescriptions.Count > 0)
            {
                ignoredEvents.Create(ignoredEventDescriptions.ToDictionary(x => x.Key, x => x.Value));
            }

            // Unlike the other Create methods there is no empty check, so the store is called even
            // when every description was ignored.
            var changes = clientReplicaEvents.Create(eventDescriptions, excludeEvents);
            if (changes.Count > 0)
            {
                InvokeEventChanges(changes);
            }
            return changes;
        }

        /// <summary>
        /// Same steps as SaveEvents, but the merged results are discarded and nothing is returned.
        /// </summary>
        public void UpdateEvents(List<Event> events) {
            Guid guid = Guid.NewGuid();
            try
            {
                try
                {
                    IEnumerable<Event> unhandledevents = unhandledEvents.GetAll().Select(e => e.ToEvent());
                    events.AddRange(unhandledevents);
                    unhandledEvents.ClearAllUnhandledEvents();
                } catch (System.Exception ex) {
                    log?.Error("Failed to get all unhandled events before saving", ex);
                }

                //Track pending saves so that on cancel we can wait until all, that hit the database, are in our local database.
                pendingSavesAndUpdates.TryAdd(guid, events);

                events = ignoreFilter.Filter(events, e => e.Path, out var removedEvents);
                if (events.Count > 0) {
                    log?.Debug("[EVENT HELPER][FILE_SYSTEM_CHANGES][NOT IN ARCHIVE] " + events.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b));
                }
                var eventChunks = events.ChunkList(10000);
                foreach (var chunk in eventChunks) {
                    CreateEventsBundled(chunk);
                }

                var removedEventChunks = removedEvents.ChunkList(10000);
                foreach (var chunk in removedEventChunks) {
                    CreateIgnoredEventsBundled(chunk);
                }
            }
            catch (Exception)
            {
                unhandledEvents.Create(events);
            }
            finally
            {
                pendingSavesAndUpdates.TryRemove(guid, out _);
            }
        }

        /// <summary>
        /// Merges ignored events with the ignored store by the same rules as the replica path;
        /// stored ignored events are converted to Event so EventHelperOverrideNew can compare them.
        /// </summary>
        private void CreateIgnoredEventsBundled(List<Event> pEvents) {
            Dictionary<string, EventSyncTypeLink> dbEvents = new Dictionary<string, EventSyncTypeLink>();
            Dictionary<string, Event> processedEvents = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToSave = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToDelete = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToUpdate = new Dictionary<string, Event>();
            // The ignored store is queried by path key, while the link dictionary below is keyed
            // by Path.
            List<string> pathkeys = pEvents.Select(e => e.PathKey).ToList();
            var notSyncingIgnores = ignoredEvents.GetFromPathKeys(pathkeys);
            
            foreach (IgnoredEvent evnt in notSyncingIgnores) {
                ThrowWhenCancelled(pEvents);
                if (!dbEvents.ContainsKey(evnt.Path)) {
                    dbEvents.Add(evnt.Path, new EventSyncTypeLink(evnt.GetSyncType(), evnt.ToEvent()));
                } else {
                    dbEvents[evnt.Path].Add(evnt.GetSyncType(), evnt.ToEvent());
                }
            }

            processedEvents = AddEventToCorrectLists(pEvents, ref dbEvents, ref processedEvents, ref eventsToSave, ref eventsToDelete, ref eventsToUpdate);
            List<Event> saves = eventsToSave.Select(e => e.Value).ToList();
            List<Event> deletes = eventsToDelete.Select(e => e.Value).ToList();
            List<Event> updates = eventsToUpdate.Select(e => e.Value).ToList();

            ignoredEvents.UpdateRange(saves.Select(e => new IgnoredEvent(e)).ToList());
            ignoredEvents.RemoveRange(deletes.Select(e => new IgnoredEvent(e)).ToList());
            ignoredEvents.AddRange(updates.Select(e => new IgnoredEvent(e)).ToList());
        }

        /// <summary>
        /// An empty path first clears both stores, and then the recursive delete still runs with
        /// the empty path. The cleared events are returned and announced with what it deletes.
        /// </summary>
        public List<Event> DeleteEventsRecursive(string relativePath) {
            var cleared = new List<Event>();
            if (string.IsNullOrEmpty(relativePath)) {
                cleared = clientReplicaEvents.GetAll();
                clientReplicaEvents.Clear();
                ignoredEvents.Clear();
            }
            // Cleared events come first, then whatever the recursive delete reports; the ignored
            // store's subtree is removed too but only replica events are announced.
            var events = cleared.Concat(clientReplicaEvents.DeleteRecursive(relativePath)).ToList();
            ignoredEvents.DeleteRecursive(relativePath);
            InvokeEventDeletes(events);
            return events;
        }
        public bool DeleteEvent(string pRelativePath) {
            try {
                // Ignored entries at the path are removed whether or not a replica event exists;
                // only the replica event decides the return value.
                var evnt = clientReplicaEvents.GetByPath(pRelativePath);
                var ignoreds = ignoredEvents.GetByPath(pRelativePath).ToList();
                if (ignoreds != null)
                {
                    foreach (var ignored in ignoreds)
                    {
                        ignoredEvents.Delete(ignored);
                    }
                }
                if (evnt != null) {
                    clientReplicaEvents.Delete(evnt);
                    InvokeEventDeletes(new List<Event> { evnt });
                    return true;
                }
                return false;
            } catch (Exception) {
                log?.Debug($"DeleteEvent failed on [{pRelativePath}]");
                return false;
            }
        }
        public bool DeleteEventIfExistsWithType(string relativePath, EventType eventType)
        {
            try
            {
                var evnt = clientReplicaEvents.GetByPath(relativePath);
                var ignoreds = ignoredEvents.GetByPath(relativePath);
                if (ignoreds != null)
                {
                    foreach (var ignored in ignoreds)
                    {
                        // Only entries of the given event type are removed, in both stores; others
                        // at the same path stay.
                        if (ignored.GetEventType() == eventType)
                        {
                            ignoredEvents.Delete(ignored);
                        }
                    }
                }
                if (evnt != null && evnt.GetEventType() == eventType)
                {
                    clientReplicaEvents.Delete(evnt);
                    InvokeEventDeletes(new List<Event> { evnt });
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                log?.Debug($"Delete event if exists with type failed on {relativePath} with type {eventType}");
                return false;
            }
        }
        protected void InvokeEventChanges(List<Event> changes)
        {
            // Both notify helpers are no-ops when NotifyEventChanges is false, which lets callers
            // do bulk work silently.
            if (NotifyEventChanges)
            {
                ClientReplicaChanges.EventChanged?.InvokeEventsUpdated(WorkspaceName, changes);
            }
        }
        protected void InvokeEventDeletes(List<Event> pDeletes)
        {
            if (NotifyEventChanges)
            {
                ClientReplicaChanges.EventChanged?.InvokeEventsDeleted(WorkspaceName, pDeletes);
            }
        }

        public event EventHandler<NodeEventsHandledEventArgs> NodeEventsHandled;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(ClientReplicaChanges));
        /// <summary>
        /// Polls every 250 ms and blocks the calling thread until no batch is in progress; Confirm
        /// sits in finally so the cancel is confirmed even if the wait throws.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info) {
            try {
                while (!pendingSavesAndUpdates.IsEmpty) {
                    Task.Delay(250).Wait();
                }
            } catch (System.Exception) {
                throw;
            } finally {
                confirmCancel.Confirm();
            }
        }

        /// <summary>
        /// Gathers every replica event under each path key, removes them and recreates them in the
        /// ignored store; no notification is sent.
        /// </summary>
        public void MoveFromEventsToIgnores(IEnumerable<string> pathKeys)
        {
            List<Event> events = new List<Event>();
            foreach (var pathKey in pathKeys)
            {
                events.AddRange(clientReplicaEvents.GetAllByPathKey(pathKey));
            }
            clientReplicaEvents.RemoveRange(events);
            ignoredEvents.Create(events);
        }

        public void MoveFromEventsToIgnoresRegex(IEnumerable<string> regexList)
        {
            var allEvents = clientReplicaEvents.GetAll();
            // This local filter has no plain patterns, only the given regexes; it shadows the
            // injected filter, and the events it filters out are the ones moved.
            var ignoreFilter = new IgnoreFilter(new List<string>(), regexList.ToList());
            var filteredEvents = ignoreFilter.Filter(allEvents, e => e.Path, out var filteredOut);
            clientReplicaEvents.RemoveRange(filteredOut);
            ignoredEvents.Create(filteredOut);
        }

        public void MoveFromIgnoresToEvents(IEnumerable<string> pathKeys)
        {
            List<IgnoredEvent> ignored = new List<IgnoredEvent>();
            foreach (var pathKey in pathKeys)
            {
                // Each path key brings its ignored event and all children; the copies get status
                // None and normal priority before moving to the replica store with
                // update-if-exists.
                ignored.AddRange(ignoredEvents.GetEventAndAllChildren(pathKey).ToList());
            }
            var infoList = ignored.Select(e =>
            {
                var eventInfo = new ClientEventInfo(e.Path, e.GetEventType(), e.GetNodeType())
                {
                    Parent = e.Parent,
                    PathKey = e.PathKey,
                    Revert = e.IsRevert(),
                    HighPriority = false,
                    SyncStatus = SyncStatus.None,
                    SyncDirection = e.GetSyncDirection(),
                    SyncType = e.GetSyncType(),
                };
                return (IClientEventInfo)eventInfo;
            }).ToList();
            ignoredEvents.RemoveRange(ignored);
            clientReplicaEvents.Create(infoList, true);
        }
        public void MoveFromIgnoresToEventsRegex(IEnumerable<string> regexList)
        {
            var allIgnored = ignoredEvents.GetAll();
            // A regex-only filter as above; ignored events matching any regex move back to the
            // replica store, again without notification.
            var ignoreFilter = new IgnoreFilter(new List<string>(), regexList.ToList());
            var filteredEvents = ignoreFilter.Filter(allIgnored, e => e.Path, out var filteredOut);
            var infoList = filteredOut.Select(e =>
            {
                var eventInfo = new ClientEventInfo(e.Path, e.GetEventType(), e.GetNodeType())
                {
                    Parent = e.Parent,
                    PathKey = e.PathKey,
                    Revert = e.IsRevert(),
                    HighPriority = false,
                    SyncStatus = SyncStatus.None,
                    SyncDirection = e.GetSyncDirection(),
                    SyncType = e.GetSyncType(),
                };
                return (IEventInfo)eventInfo;
            }).ToList();
            ignoredEvents.RemoveRange(filteredOut);
            clientReplicaEvents.Create(infoList, true);
        }
        /// <summary>
        /// Any exception from the base cancellation check is wrapped in EventCancelExceptions with
        /// the affected list, keeping the original as the inner exception.
        /// </summary>
        private void ThrowWhenCancelled(List<Event> changes) {
            try {
                this.ThrowWhenCancelled();
            } catch (System.Exception e) {
                throw new EventCancelExceptions(e.Message, changes, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // The owned stores are disposed only on explicit disposal, not from the finalizer,
            // where they may already have been finalized.
            if (disposing)
            {
                // Free any other managed objects here.
                clientReplicaEvents?.Dispose();
                ignoredEvents?.Dispose();
            }

            base.Dispose(disposing);
        }

        ~ClientReplicaChanges()
        {
            // Passes false so the finalizer touches no managed stores and only the base cleanup
            // runs.
            Dispose(false);
        }
    }
}
