/*
 * Turns batches of events into writes on an IReplicaEvents store, and reports what was written or
 * removed to subclasses. CreateEventsBundled loads the stored events for the incoming paths and
 * groups them by path. AddEventToCorrectLists then passes each incoming event to
 * EventHelperOverrideNew, which decides whether it is new, replaces a stored event or removes one.
 * The results are written to the store as updates, then removals, then additions. The delete
 * methods forward to the store and pass whatever it removed to InvokeEventDeletes. Cancellation is
 * checked for each event in both loops, and the store is disposed together with this object.
 */
using Logging;
using Sync = SyncLib.DB;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.Event;
using SyncLib.Archive;
using System;
using System.Collections.Generic;
using System.Linq;
using SyncLib.Cancellation;

namespace SyncLib.Events {

    /// <summary>
    /// Processed incoming node events.
    /// </summary>
    public abstract class ReplicaChanges : CancellableByToken, IReplicaChanges, IDisposable {

        /// <summary>
        /// Static, so every instance logs through it: failed events during sorting and failed
        /// single-path deletes.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ReplicaChanges));
        
        /// <summary>
        /// Set once Dispose(bool) has run, so later calls, including the finalizer's, return at
        /// once and do not dispose the store again.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// The store behind every read and delete here; it is disposed along with this object when
        /// Dispose is called with disposing true.
        /// </summary>
        protected readonly IReplicaEvents replicaEvents;

        /// <summary>
        /// Raised for the duration of SaveEvents in HandleEvents(List&lt;Event&gt;) and lowered
        /// afterwards.
        /// </summary>
        protected bool creatingEvents { get; set; } = true;

        /// <summary>
        /// Static, so all ReplicaChanges objects share one instance, and each event helper in
        /// AddEventToCorrectLists receives that same object.
        /// </summary>
        public static EventChanges EventChanged { get; private set; } = new EventChanges();

        /// <summary>
        /// Copied into each helper's descriptor, so changing it affects only events sorted
        /// afterwards.
        /// </summary>
        public bool NotifyEventChanges { get; set; } = true;

        public event EventHandler<NodeEventsHandledEventArgs> NodeEventsHandled;

        /// <summary>
        /// The store is kept as given; Dispose tolerates a null store through its null-conditional
        /// call.
        /// </summary>
        public ReplicaChanges(IReplicaEvents pReplicaEvents) {
            this.replicaEvents = pReplicaEvents;
        }

        #region handle incoming node events

        /// <summary>
        /// Process node events and adds them
        /// to the local database.
        /// </summary>
        /// <param name="nodeEvents"></param>
        public abstract IEnumerable<Event> HandleEvents(List<INodeEvent> nodeEvents);

        /// <summary>
        /// Sets creatingEvents to true, runs the subclass's SaveEvents, then sets it back to false;
        /// the list SaveEvents returns is discarded.
        /// </summary>
        public void HandleEvents(List<Event> events) {
            this.creatingEvents = true;
            this.SaveEvents(events);
            this.creatingEvents = false;
        }

        /// <summary>
        /// Creates events from a list.
        /// </summary>
        /// <param name="events"></param>
        /// <returns>The processed events.</returns>
        public abstract List<Event> CreateEvents(List<Event> events, bool pUpdateIfExists);

        /// <summary>
        /// Creates and then saves the events in a list.
        /// </summary>
        /// <param name="events"></param>
        /// <returns>The processed events.</returns>
        public abstract List<Event> SaveEvents(List<Event> events);

        public abstract void UpdateEvents(List<Event> events);

        /// <summary>
        /// Bundles a batch into one update, one remove and one add call on the store. For example,
        /// take an incoming event for "a" with no stored counterpart, for which the helper returns
        /// New. Take also one for "b" matching a stored event, for which it returns Updated with
        /// IsDatabaseEvent set. The method adds "a", updates "b" and returns [a, b]: saved events
        /// first, then updated ones. Deleted events are never part of the result.
        /// </summary>
        protected List<Event> CreateEventsBundled(List<Event> pEvents) {

            Dictionary<string, EventSyncTypeLink> dbEvents = new Dictionary<string, EventSyncTypeLink>();
            Dictionary<string, Event> processedEvents = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToSave = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToDelete = new Dictionary<string, Event>();
            Dictionary<string, Event> eventsToUpdate = new Dictionary<string, Event>();

            // Duplicate paths are passed through as they are; grouping happens on the results
            // below.
            List<string> paths = pEvents.Select(e => e.Path).ToList();

            // The first stored event for a path creates its EventSyncTypeLink, and later events
            // with the same path are added to that link under their own sync type. A cancellation
            // here throws before any store write.
            foreach (Event evnt in this.replicaEvents.GetNotSyncingEvents(paths)) {
                this.ThrowWhenCancelled(pEvents);
                if (!dbEvents.ContainsKey(evnt.Path)) {
                    dbEvents.Add(evnt.Path, new EventSyncTypeLink(evnt.GetSyncType(), evnt));
                    continue;
                }
                dbEvents[evnt.Path].Add(evnt.GetSyncType(), evnt);
            }

            // handle events and filter them according to save, delete or update
            processedEvents = this.AddEventToCorrectLists(
                pEvents,
                ref dbEvents,
                ref processedEvents,
                ref eventsToSave,
                ref eventsToDelete,
                ref eventsToUpdate
                );

            // Each dictionary keeps one event per key, the last one written, so a batch cannot
            // queue two writes for the same path and sync type.
            List<Event> updatedEvents = eventsToUpdate.Select(e => e.Value).ToList();
            List<Event> deletedEvents = eventsToDelete.Select(e => e.Value).ToList();
            List<Event> savedEvents = eventsToSave.Select(e => e.Value).ToList();

            // Store writes run in the order update, remove, add, and only after every incoming
            // event has been sorted.
            this.replicaEvents.UpdateRange(updatedEvents);
            this.replicaEvents.RemoveRange(deletedEvents);
            this.replicaEvents.AddRange(savedEvents);
            // The list already passed to AddRange is reused. Appending the updated events makes
            // listeners and the caller see new events followed by updated ones.
            savedEvents.AddRange(updatedEvents);
            this.InvokeEventChanges(savedEvents);
            return savedEvents;
        }

        /// <summary>
        /// Sorts each incoming event into the save, update or delete dictionaries, which are all
        /// keyed by path and sync type. An event that fails is logged and skipped, so the rest of
        /// the batch still gets processed.
        /// </summary>
        protected Dictionary<string, Event> AddEventToCorrectLists(
            List<Event> pEvents,
            ref Dictionary<string, EventSyncTypeLink> dbEvents,
            ref Dictionary<string, Event> processedEvents,
            ref Dictionary<string, Event> eventsToSave,
            ref Dictionary<string, Event> eventsToDelete,
            ref Dictionary<string, Event> eventsToUpdate) {

            foreach (Event evnt in pEvents) {

                // Called outside the try block, so a cancellation escapes the catch below and
                // aborts the whole batch instead of skipping one event.
                this.ThrowWhenCancelled(pEvents);
                
                try {
                    // A new helper is built for each event, but its descriptor holds the same
                    // dictionaries, so the helper sees the decisions made for earlier events in
                    // this batch.
                    EventHelperOverrideDescNew eventHelperOverrideDesc = new EventHelperOverrideDescNew();
                    eventHelperOverrideDesc.EventChanged = ReplicaChanges.EventChanged;
                    eventHelperOverrideDesc.NotifyEventChanges = this.NotifyEventChanges;
                    eventHelperOverrideDesc.ProcessedEvents = processedEvents;
                    eventHelperOverrideDesc.UpdatedEvents = eventsToUpdate;
                    eventHelperOverrideDesc.DeletedEvents = eventsToDelete;
                    eventHelperOverrideDesc.NewEvents = eventsToSave;
                    eventHelperOverrideDesc.DbEvents = dbEvents;

                    EventHelperOverrideNew eventHelper = new EventHelperOverrideNew(eventHelperOverrideDesc);
                    EventHelperOverrideResult res = eventHelper.OverrideEventIfRequired(evnt);

                    // The helper may hand back a different dictionary. Taking it here keeps the
                    // next descriptor and the caller's variable, passed by ref, pointing at it.
                    processedEvents = eventHelper.ProcessedEvents;

                    // A removal is queued only for an event that came from the database. The key
                    // is the path with the sync type appended, the same scheme used by the other
                    // two dictionaries.
                    if (res.Deleted != null && res.IsDatabaseEvent)
                        eventsToDelete[res.Deleted.Path + res.Deleted.GetSyncType()] = res.Deleted;

                    // An updated stored event is queued as an update. An updated event that is
                    // only queued for saving in this batch replaces that queued entry, so it is
                    // still inserted. An update matching neither is not queued.
                    if (res.Updated != null && res.IsDatabaseEvent) {
                        eventsToUpdate[res.Updated.Path + res.Updated.GetSyncType()] = res.Updated;
                    } else if (res.Updated != null && eventsToSave.ContainsKey(res.Updated.Path + res.Updated.GetSyncType())) {
                        // incoming event is in the list of events to save => has same path and syncType => same object => replace in list
                        eventsToSave[res.Updated.Path + res.Updated.GetSyncType()] = res.Updated;
                    }
                    // A new event overwrites any event already queued for saving under the same
                    // path and sync type.
                    if (res.New != null)
                        eventsToSave[res.New.Path + res.New.GetSyncType()] = res.New;

                    // This dictionary is keyed by path alone, so a later event for the same path
                    // replaces an earlier one whatever its sync type.
                    Event processedEvent = res.GetProcessedEvent();
                    // Results marked NothingToDo are left out of the processed set. Otherwise the
                    // latest processed event for a path wins.
                    if (!res.NothingToDo)
                        processedEvents[processedEvent.Path] = processedEvent;
                }
                catch (Exception e) {
                    // Logged at Info with the exception attached, then the loop moves on. Any
                    // queue entries made for this event before the failure stay in place.
                    log.Info("An exception occurred while creating an event for path: \"" + evnt.Path + "\"\n  --> " + e.Message, e);
                    log.Debug("[EVENT HELPER][EXCEPTION][NOT IN ARCHIVE] " + evnt.ToString());
                }

            }
            // Returned so the caller can assign it; it may be a different dictionary from the one
            // passed in.
            return processedEvents;
        }

        #endregion

        #region delete events

        /// <summary>
        /// Passes plain paths to the same path-key lookup that GetEventsFormPathKeys uses.
        /// </summary>
        public List<Event> GetEventsFormPaths(List<string> paths) {
            return this.replicaEvents.GetAllByPathKeys(paths);
        }

        public List<Event> GetEventsFormPathKeys(List<string> pathsKeys) {
            return this.replicaEvents.GetAllByPathKeys(pathsKeys);
        }

        /// <summary>
        /// Removes the event for a relative path from the database.
        /// </summary>
        /// <param name="relativePath">File path from which the event should be removed.</param>
        public virtual bool DeleteEventIfExistsWithType(string relativePath, EventType eventType) {
            // Returns true only when a stored event exists for the path and its event type
            // matches. Any exception gives false and a debug line without the exception details.
            try {
                Event existingEvent = this.replicaEvents.GetByPath(relativePath);
                if (existingEvent != null && existingEvent.GetEventType() == eventType) {
                    var deletedEvents = this.replicaEvents.Delete(existingEvent);
                    this.InvokeEventDeletes(deletedEvents);
                    return true;
                } else {
                    return false;
                }
            }
            catch (Exception) {
                log.Debug($"Delete event if exists with type failed on {relativePath} with type {eventType}");
                return false;
            }
        }

        /// <summary>
        /// Removes all events recursively from the database.
        /// </summary>
        /// <param name="relativePath">File path from which the event should be removed.</param>
        public virtual List<Event> DeleteEventsRecursive(string relativePath) {
            // A null or empty path first clears the whole store. Listeners are told about the
            // cleared events and what DeleteRecursive returns afterwards.
            var clearedEvents = new List<Event>();
            // A null or empty path means "everything": the whole store is read, then cleared.
            if (string.IsNullOrEmpty(relativePath)) {
                clearedEvents = this.replicaEvents.GetAll();
                this.replicaEvents.Clear();
            }
            // DeleteRecursive is still called with the same path after a clear, and its results
            // are appended to the cleared events before listeners are notified.
            var deletedEvents = clearedEvents.Concat(this.replicaEvents.DeleteRecursive(relativePath)).ToList();
            this.InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }

        /// <summary>
        /// Removes the event for a relative path from the database.
        /// </summary>
        /// <param name="pRelativePath">File path from which the event should be removed.</param>
        public virtual bool DeleteEvent(string pRelativePath) {
            // Same as DeleteEventIfExistsWithType but without the event-type check: any stored
            // event for the path is deleted.
            try {
                Event existingEvent = this.replicaEvents.GetByPath(pRelativePath);
                if (existingEvent != null) {
                    var deletedEvents = this.replicaEvents.Delete(existingEvent);
                    this.InvokeEventDeletes(deletedEvents);
                    return true;
                } else {
                    return false;
                }
            }
            catch (Exception) {
                log.Debug("DeleteEvent failed on [" + pRelativePath + "]");
                return false;
            }
        }

        /// <summary>
        /// Removes every stored event of this sync type, whatever its path.
        /// </summary>
        public List<Event> DeleteEventsBySyncType(SyncPathType PSyncType) {
            List<Event> deletedEvents = this.replicaEvents.Delete(PSyncType);
            this.InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }

        public List<Event> DeleteEventsRecursiveBySyncType(string relativePath, Sync.SyncPathType syncType) {
            // With no path, this falls back to removing the whole sync type, which notifies
            // listeners itself, so no second notification follows.
            if (String.IsNullOrEmpty(relativePath)) {
                return this.DeleteEventsBySyncType(syncType);
            }
            var deletedEvents = this.replicaEvents.DeleteRecursive(relativePath, syncType);
            this.InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }

        public List<Event> DeleteEventsWithRecursiveMode(RecursiveMode recursiveMode) {
            List<Event> deletedEvents = this.replicaEvents.Delete(recursiveMode);
            this.InvokeEventDeletes(deletedEvents);
            return deletedEvents;
        }

        /// <summary>
        /// Listeners get exactly the list the store reports as removed, which may be empty.
        /// </summary>
        public List<Event> DeleteEventsBySyncStatus(SyncStatus pSyncStatus) {
            List<Event> deleted = this.replicaEvents.Delete(pSyncStatus);
            this.InvokeEventDeletes(deleted);
            return deleted;
        }

        public List<Event> DeleteEventsByPathAndSyncStatus(string pRelativePath, SyncStatus pSyncStatus) {
            List<Event> deleted = this.replicaEvents.Delete(pRelativePath, pSyncStatus);
            // Writes one console line per removed event before listeners are notified.
            foreach (Event eventH in deleted) {
                Console.WriteLine("ReplicaChanges.DeleteEventsByPathAndSyncStatus - FOR PATH [" + pRelativePath + "] - has eventtype [" + eventH.EventType + "]");
            }
            this.InvokeEventDeletes(deleted);
            return deleted;
        }

        #endregion

        #region invocation
        /// <summary>
        /// Subclasses decide how changes are published; this is called only after the store writes
        /// have succeeded.
        /// </summary>
        protected abstract void InvokeEventChanges(List<Event> changes);
        protected abstract void InvokeEventDeletes(List<Event> pDeletedEvents);
        #endregion

        /// <summary>
        /// Re-throws any failure of the base check as EventCancelExceptions. The batch being
        /// processed and the original exception, as the inner exception, travel with it.
        /// </summary>
        protected void ThrowWhenCancelled(List<Event> changes) {
            try {
                this.ThrowWhenCancelled();
            }
            catch (Exception e) {
                throw new EventCancelExceptions(e.Message, changes, e);
            }
        }

        #region Dispose

        /// <summary>
        /// The store is disposed only when disposing is true; on the finalizer path it is left
        /// alone. The base parameterless Dispose is called on both paths.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposed)
                return;
            if (disposing) {
                this.replicaEvents?.Dispose();
            }

            disposed = true;
            base.Dispose();
        }

        /// <summary>
        /// Runs Dispose(false) when the object is collected without having been disposed.
        /// </summary>
        ~ReplicaChanges() {
            this.Dispose(false);
        }
        #endregion
    }
}
