/*
 * Stores, queries and deletes replica change events through a unit of work that a subclass
 * supplies from GetUnitOfWork, and the data methods all follow the same shape. Each one asks
 * GetPersistentUnitOfWork for a handler. If OpenContinuousDatabaseConnection has stored a shared
 * unit, that unit is reused and left open; otherwise a fresh unit is disposed when the call ends.
 * Writes go through the unit's Events repository and are committed with Complete, and failures are
 * logged and rethrown as EventUpdateExceptions or EventSaveExceptions. To run several operations
 * on one unit, a caller opens the continuous connection first and later calls
 * CloseContinuousDatabaseConnection, which disposes that unit.
 */
using IO.Path;
using Logging;
using DaldeNor;
using SyncLib.Client.DB;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using SyncLib.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    /// <summary>
    /// Event in replica. Holds changes to replica files and directories.
    /// </summary>
    public abstract class ClientReplicaEvents: IClientReplicaEvents
    {
        /// <summary>
        /// Shared by all instances; every call site uses the null-conditional operator, so a
        /// missing logger only silences the messages.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ClientReplicaEvents));
        /// <summary>
        /// Guards reads and writes of continuousDatabaseConnection in GetPersistentUnitOfWork and
        /// in the open and close methods.
        /// </summary>
        private readonly object uowLock = new object();
        /// <summary>
        /// Replica event constructor.
        /// </summary>
        public ClientReplicaEvents()
        {

        }

        /// <summary>
        /// Runs on garbage collection only when Dispose() was not called, because Dispose()
        /// suppresses finalization.
        /// </summary>
        ~ClientReplicaEvents()
        {
            Dispose(false);
        }

        /// <summary>
        /// When non-null, this is the shared unit every operation reuses; the operations call
        /// Complete on it but never dispose it, so only CloseContinuousDatabaseConnection ends it.
        /// </summary>
        protected IClientUnitOfWork continuousDatabaseConnection;
        
        /// <summary>
        /// Set by Dispose(bool) so that repeated disposal calls return early.
        /// </summary>
        protected bool disposed = false;
        
        /// <summary>
        /// Returns the shared unit if one is open, otherwise a new unit from GetUnitOfWork that the
        /// caller owns and must dispose.
        /// </summary>
        protected IClientUnitOfWork GetPersistentUnitOfWork()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }

            // Runs outside the lock, because a new unit is private to the caller and needs no
            // guarding.
            return GetUnitOfWork();
        }
        
        /// <summary>
        /// Subclasses return a new unit on each call; callers dispose it unless it has been stored
        /// as the continuous connection.
        /// </summary>
        protected abstract IClientUnitOfWork GetUnitOfWork();

        public abstract List<Event> GetEventByStatusAndDirection(IEventInfo info);

        public abstract List<Event> GetEventByStatusAndDirectionWithPrio(IEventInfo info);

        /// <summary>
        /// Overload for client-side infos whose behaviour is left entirely to the subclass.
        /// </summary>
        public abstract List<Event> Create(List<IClientEventInfo> eventInfoList, bool pUpdateIfExists);

        /// <summary>
        /// Client-typed variant of the pair-based Create below; implemented by subclasses.
        /// </summary>
        public abstract List<Event> Create(IEnumerable<KeyValuePair<string, IClientEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents);

        public abstract List<Event> GetNewEvents();

        /// <summary>
        /// Opens a continous database connection
        /// over multiple transactions
        /// until closeContinuousDatabaseConnection is called.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                // Replaces the field with a new unit; later operations reuse it until
                // CloseContinuousDatabaseConnection is called.
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }

        /// <summary>
        /// Closes the continous connection
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                // Closing when nothing is open is a no-op, and both paths return true.
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    // Clearing the field makes later operations fall back to creating a unit per
                    // call.
                    continuousDatabaseConnection = null;
                }

                return true;
            }
        }
        
        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="relativePath">Event path.</param>
        public List<Event> Delete(string relativePath)
        {
            var handler = GetPersistentUnitOfWork();
            // The using target is the handler only when no continuous connection is open, so a
            // per-call unit is disposed afterwards while the shared one stays alive; C# accepts
            // null in a using statement and then disposes nothing. Every method below repeats this
            // pattern.
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    var result = handler.Events.DeleteByPath(relativePath);
                    // The count from Complete is ignored; the caller gets the events that
                    // DeleteByPath reports as removed.
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    // The original exception reaches only the log; the thrown exception carries
                    // just a message.
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="pEvent">Event to delete.</param>
        public bool Delete(Event pEvent)
        {
            var unit = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? unit : null)
            {
                try
                {
                    unit.Events.Remove(pEvent);
                    // The result is true only when Complete reports a count above zero.
                    return unit.Complete() > 0;
                }
                catch (Exception ex)
                {
                    log?.Error("Could not delete Event for path [" + pEvent.Path + "], events may be invalid", ex);
                    throw new EventUpdateExceptions("Could not delete Event for path [" + pEvent.Path + "], events may be invalid");
                }
            }
        }

        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="status">The status path to delete.</param>
        public List<Event> Delete(SyncStatus status)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Removes every event with the given status; the removed list is returned
                    // after committing.
                    var result = handler.Events.DeleteByStatus(status);
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="recursiveMode">The sync recursive mode to delete.</param>
        public List<Event> Delete(RecursiveMode recursiveMode)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Same commit-and-return flow as the other bulk deletes, selecting events by
                    // recursive mode.
                    var result = handler.Events.DeleteByRecursiveMode(recursiveMode);
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database recursively.
        /// </summary>
        /// <param name="relativePath">The base events realtive path to delete.</param>
        public List<Event> DeleteRecursive(string relativePath)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Removes events at the path and below it, using the repository's recursive
                    // match.
                    var result = handler.Events.DeleteBySyncPathRecursive(relativePath);
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database recursively.
        /// </summary>
        /// <param name="relativePath">The base events realtive path to delete.</param>
        /// <param name="syncPath">The base events sync path to delete.</param>
        public List<Event> DeleteRecursive(string relativePath, SyncPathType syncPath)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Like the overload above, but limited to events of the given sync path type.
                    var result = handler.Events.DeleteBySyncPathRecursive(relativePath, syncPath);
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="syncPathType">The event syncPath to delete.</param>
        public List<Event> Delete(SyncPathType syncPathType)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Removes every event of the given sync path type, regardless of path.
                    var result = handler.Events.DeleteBySyncPath(syncPathType);
                    handler.Complete();
                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Deletes event from database.
        /// </summary>
        /// <param name="relativePath">Event realtive path.</param>
        /// <param name="syncPath">Event sync path.</param>
        public Event Delete(string relativePath, SyncPathType syncPath)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Looks up one event by path and type; when none exists, nothing is committed
                    // and null is returned.
                    var evnt = handler.Events.GetByPathAndSyncPath(relativePath, syncPath);
                    if (evnt != null)
                    {
                        handler.Events.Remove(evnt);
                        handler.Complete();
                    }

                    return evnt;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Gets all events that are not syncing for given relativePaths.
        /// </summary>
        /// <param name="relativePaths">Event realtive path.</param>
        public List<Event> GetNotSyncingEvents(List<string> relativePaths)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Sync status is stored as text, so it is compared against the enum name;
                    // matching is done on Path, and entries with status Syncing are excluded.
                    return handler.Events.Find(dbEvent => relativePaths.Contains(dbEvent.Path) && dbEvent.SyncStatus != SyncStatus.Syncing.ToString()).ToList();
                }
                catch (Exception e)
                {
                    log?.Error("could not get some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Gets all events on given relativePath plus all its children.
        /// </summary>
        /// <param name="relativePath">Event realtive path.</param>
        public List<Event> GetEventAndAllChildren(string relativePath)
        {
            var handler = this.GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // The path is lowercased before it is compared with PathKey.
                relativePath = relativePath.ToLower();
                // The trailing separator stops sibling names from matching: with a forward slash,
                // "docs" becomes "docs/", which matches "docs/a.txt" but not "docsold".
                var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(relativePath.ToLower());
                try
                {
                    // The second condition catches the entry for the path itself, whose key has no
                    // trailing separator.
                    return handler.Events.Find(dbEvent => dbEvent.PathKey.StartsWith(slashedRelativePath) || dbEvent.PathKey == relativePath).ToList();
                }
                catch (Exception e)
                {
                    log?.Error("could not get some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public Event Create(IEventInfo eventInfo)
        {
            // Uses the info's own Path as the event path.
            return Create(eventInfo.Path, eventInfo);
        }

        public Event Create(string path, IEventInfo eventInfo)
        {
            try
            {
                // Getting the unit is inside the try, so a failure to open it also surfaces as
                // EventSaveExceptions.
                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    var result = handler.Events.Create(path, eventInfo);
                    handler.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }
        
        public Event Create(IPath pPath, IEventInfo pEventInfo, bool pUpdateIfExists)
        {
            try
            {
                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    Event result = null;
                    // The flag chooses between the repository's Create and CreateIfNotExists;
                    // either way the relative form of the path is stored.
                    if (pUpdateIfExists)
                    {
                        result = handler.Events.Create(pPath.Relative, pEventInfo);
                    }
                    else
                    {
                        result = handler.Events.CreateIfNotExists(pPath.Relative, pEventInfo);
                    }
                    
                    handler.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }
        
        public List<Event> Create(List<string> paths, IEventInfo eventInfo, bool pUpdateIfExists)
        {
            try
            {
                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    // The flag is passed through so the repository handles existing entries for
                    // every path in the batch.
                    var result = handler.Events.Create(paths, eventInfo, pUpdateIfExists);
                    handler.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        public List<Event> Create(List<IEventInfo> eventInfoList, bool pUpdateIfExists)
        {
            try
            {
                var handler = this.GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    // One info per event; the flag is passed to the repository unchanged, as in
                    // the path-list overload.
                    var result = handler.Events.Create(eventInfoList, pUpdateIfExists);
                    handler.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }
        
        public bool Update(Event evnt)
        {
            try
            {
                var unit = this.GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? unit : null)
                {
                    unit.Events.Update(evnt);
                    unit.Complete();
                }
                // Returns true whenever no exception was raised; the count from Complete is not
                // checked.
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }
        
        /// <summary>
        /// Resets a sync status of specific path.
        /// </summary>
        /// <param name="relativePath">The relative path of the path to be reset.</param>
        /// <param name="status">The new sync status of the path.</param>
        public bool UpdateStatus(string relativePath, SyncStatus status)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Sets the status of the event at the given relative path; the result is true
                    // unless an exception is thrown.
                    handler.Events.SetEventStatus(relativePath, status);
                    handler.Complete();
                    return true;
                }
                catch (Exception e)
                {
                    log?.Error("could not reset some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Resets a sync status of all events to given status.
        /// </summary>
        /// <param name="status"> The new sync status of the path.</param>
        public bool UpdateStatusForAll(SyncStatus status)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Same as UpdateStatus, but applies the status to every stored event.
                    handler.Events.SetEventStatusForAll(status);
                    handler.Complete();
                    return true;
                }
                catch (Exception e)
                {
                    log?.Error("could not reset some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Create a range of events.
        /// </summary>
        /// <param name="events">List of events to be created</param>
        public bool AddRange(List<Event> events)
        {
            try
            {
                // An empty list succeeds at once, without opening a unit.
                if (events.Count == 0)
                {
                    return true;
                }

                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    var result = 0;
                    try
                    {
                        // The whole batch is tried first in a single commit.
                        handler.Events.AddRange(events);
                        result = handler.Complete();
                    }
                    catch
                    {
                        // On any failure the batch is split and each part is retried through this
                        // same method, so the parts that can be saved still are.
                        if (events.Count > 1)
                        {
                            // Half the count is passed as the chunk argument; for example, 6
                            // events give 3 and 3 events give 1.
                            var chunks = events.ChunkList(events.Count / 2);
                            Exception chunkError = null;
                            foreach (var c in chunks)
                            {
                                // A failing part is rethrown only after the others are tried.
                                try
                                {
                                    // Each recursive call gets its own unit when no continuous
                                    // connection is open, and splits again if its part fails, down
                                    // to single events.
                                    AddRange(c);
                                }
                                catch (Exception chunkEx)
                                {
                                    // Only the most recent failing chunk's exception is kept, so
                                    // earlier chunk failures are dropped from what is rethrown.
                                    chunkError = chunkEx;
                                }
                            }
                            if (chunkError != null)
                                throw chunkError;
                        }
                        else
                        {
                            // A lone event that could not be added is written through UpdateRange
                            // instead, and a failure here ends the recursion.
                            handler.Events.UpdateRange(events);
                            result = handler.Complete();
                        }
                    }

                    // result stays 0 on the chunk path, so true is returned unless Complete gives
                    // a negative count.
                    return (result >= 0);
                }
            }
            catch (Exception e)
            {
                log?.Error("Could not add a range of events", e);
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        /// <summary>
        /// Updates a range of events.
        /// </summary>
        /// <param name="events">List of events to be updated.</param>
        public bool UpdateRange(List<Event> events)
        {
            try
            {
                // An empty list succeeds without opening a unit.
                if (events.Count == 0)
                {
                    return true;
                }
                // The IDs are collected so that the stored copies can be reloaded through the
                // current unit.
                var ids = events.Select(e => e.ID).ToList();
                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    // Only events found by ID are updated; input events whose IDs are not stored
                    // are skipped silently.
                    var list = handler.Events.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();
                    foreach (var updateEvent in list)
                    {
                        // Copies the caller's values onto the loaded entity; if the input has
                        // duplicate IDs, the first of them wins.
                        events.First(e => e.ID == updateEvent.ID).CloneMembersTo(updateEvent);
                    }
                    // Updates the loaded entities rather than the caller's objects, and commits
                    // once for the whole list.
                    handler.Events.UpdateRange(list);
                    handler.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not update a range of events");
                throw new EventSaveExceptions("Failed to update a range of events, these nodes cannot be synced");
            }
        }

        /// <summary>
        /// Set all events that that were altered locally to revert.
        /// </summary>
        /// <param name="pRelativePath">Event realtive path.</param>
        public bool RevertLocalChanges(string pRelativePath)
        {
            try
            {
                var handler = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    // The base is lowercased and given a trailing separator, so that only the path
                    // and its descendants match.
                    var basePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(pRelativePath.ToLower());
                    var alteredEvents = new List<Event>();
                    // Every Alter event is loaded and then filtered in memory by path.
                    foreach (var dbAlteredEvent in handler.Events.Find(e => e.GetSyncType() == SyncPathType.Alter).ToList())
                    {
                        // A separator is appended to each key as well, so the base path's own
                        // entry matches: with a base of "docs/", the key "docs" becomes "docs/"
                        // and matches, while "docsx/" does not.
                        var alteredPath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(dbAlteredEvent.PathKey);
                        var isChild = alteredPath.StartsWith(basePath);

                        if (isChild)
                        {
                            // Revert is stored as text, so the flag becomes the string form of
                            // true.
                            dbAlteredEvent.Revert = true.ToString();
                            alteredEvents.Add(dbAlteredEvent);
                        }
                    }
                    // All matched events are updated and then committed once; if nothing matched,
                    // an empty range is passed.
                    handler.Events.UpdateRange(alteredEvents);

                    handler.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not update a range of events");
                throw new EventSaveExceptions("Failed to update a range of events, these nodes cannot be synced");
            }
        }
        
        /// <summary>
        /// Remove a range of events.
        /// </summary>
        /// <param name="events">List of events to be removed.</param>
        public bool RemoveRange(List<Event> events)
        {
            try
            {
                // An empty list succeeds without opening a unit.
                if (events.Count == 0)
                {
                    return true;
                }
                var ids = events.Select(e => e.ID).ToList();
                var handler = this.GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? handler : null)
                {
                    // Reloads the stored entities by ID and removes those; IDs that are not stored
                    // are ignored.
                    var list = handler.Events.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();
                    handler.Events.RemoveRange(list);
                    handler.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not remove a range of events");
                throw new EventSaveExceptions("Failed to remove a range of events, these nodes cannot be synced");
            }
        }

        /// <summary>
        /// Clears all events from data context.
        /// </summary>
        public bool Clear()
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Clears every event and commits; the method returns true once the using block
                    // ends without an exception.
                    handler.Events.ClearEvents();
                    handler.Complete();
                }
                catch (Exception e)
                {
                    log?.Error("could not reset some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
            return true;
        }

        /// <summary>
        /// Gets an event for a given relative path.
        /// </summary>
        /// <param name="relativePath">The relative path of the event to find the event for.</param>
        public Event GetByPath(string relativePath)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Reads never call Complete, and their exceptions pass through unwrapped.
                return handler.Events.GetByPath(relativePath);
            }
        }

        /// <summary>
        /// Gets all events.
        /// </summary>
        public List<Event> GetAll()
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Materialises the whole table into a list before a per-call unit is disposed.
                return handler.Events.GetAll().ToList();
            }
        }

        /// <summary>
        /// Gets all events for a spezific path.
        /// </summary>
        /// <param name="relativePath">The path all events should be returned for.</param>
        /// <returns>A list of events, that match the given relative path.</returns>
        public List<Event> GetAllByPath(string relativePath)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Looks up by Path; GetAllByPathKey below looks up by PathKey instead.
                return handler.Events.GetAllByPath(relativePath);
            }
        }
        
        /// <summary>
        /// Gets all events for a spezific path.
        /// </summary>
        /// <param name="pathKey">The path all events should be returned for.</param>
        /// <returns>A list of events, that match the given path.</returns>
        public List<Event> GetAllByPathKey(string pathKey)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Queries by PathKey, the field that the lowercase comparisons elsewhere in the
                // class use.
                return handler.Events.GetAllByPathKey(pathKey);
            }
        }
        
        /// <summary>
        /// Gets all events for given paths.
        /// </summary>
        /// <param name="relativePaths">The paths all events should be returned for.</param>
        /// <returns>A list of events, that match the given relative paths.</returns>
        public List<Event> GetAllByPaths(List<string> relativePaths)
        {
            var evnts = new List<Event>();
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Results are concatenated in input order, so a repeated path returns its events
                // twice; an empty input gives an empty list.
                foreach (var path in relativePaths)
                {
                    evnts.AddRange(handler.Events.GetAllByPath(path));
                }
            }

            return evnts;
        }
        
        /// <summary>
        /// Gets all events for given paths.
        /// </summary>
        /// <param name="pathKeys">The paths all events should be returned for.</param>
        /// <returns>A list of events, that match the given paths.</returns>
        public List<Event> GetAllByPathKeys(List<string> pathKeys)
        {
            var evnts = new List<Event>();
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Same concatenation as GetAllByPaths, but keyed by PathKey.
                foreach (var path in pathKeys)
                {
                    evnts.AddRange(handler.Events.GetAllByPathKey(path));
                }
            }

            return evnts;
        }
        
        /// <inheritdoc />
        public List<Event> Create(IEnumerable<KeyValuePair<string, IEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents)
        {
            // Declared outside the try so that the catch can name the info being processed when
            // the failure happened.
            IEventInfo eventInfo = null;
            var events = new List<Event>();
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    foreach (KeyValuePair<string, IEventInfo> pair in eventInfoToCreate)
                    {
                        // The key comes from the info's PathKey; the pair's own Key is never read.
                        string key = pair.Value.PathKey;
                        eventInfo = pair.Value;
                        // Only client infos are accepted; the InvalidCastException is caught below
                        // and rethrown as EventSaveExceptions.
                        if (!(eventInfo is IClientEventInfo))
                        {
                            throw new InvalidCastException("Used IServerEventInfo instead of IClientEventInfo");
                        }
                        IClientEventInfo info = eventInfo as IClientEventInfo;
                        // Exclude Eventinfos for the same key and type
                        if (!ignoreEvents.ContainsKey(key) || info.SyncType != ignoreEvents[key].GetSyncType())
                        {
                            // Changes the caller's info object, resetting its status to None
                            // before the event is built from it.
                            info.SyncStatus = SyncStatus.None;
                            Event dbevent = new Event(info);
                            events.Add(dbevent);
                        }
                    }
                    try
                    {
                        // All built events are inserted in one batch; unlike AddRange, there is no
                        // splitting on failure.
                        handler.Events.AddRange(events);
                        handler.Complete();
                    }
                    catch (Exception)
                    {
                        log?.Error("Failed to create events [EVENT] should fulll sync");
                        // Rethrown so that the outer catch wraps it into EventSaveExceptions along
                        // with the current info's text.
                        throw;
                    }
                    
                    // Returns only the events that were created; the skipped infos are not
                    // included.
                    return events;
                }
                catch (Exception)
                {
                    log?.Error("Could not createAndExclude a range of events");
                    var failedEventString = eventInfo != null ? " current event is " + eventInfo.ToString() : "";
                    throw new EventSaveExceptions("Failed to createAndExclude a range of events, these nodes cannot be synced " + failedEventString);
                }
            }
        }

        /// <summary>
        /// Gets a count of all elements in the underlying storage.
        /// </summary>
        /// <returns>The count of all elements.</returns>
        public int Count()
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // Counts every stored event through the repository.
                return handler.Events.Count();
            }
        }

        /// <summary>
        /// Gets the number of elements, that match the given predicate.
        /// </summary>
        /// <param name="predicate">The lambda expression providing the predicate.</param>
        /// <returns>The count of matching elements.</returns>
        public int Count(Expression<Func<Event, bool>> predicate)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                // The expression is handed to the repository as-is, so it must be something the
                // repository can evaluate.
                return handler.Events.Count(predicate);
            }
        }

        /// <summary>
        /// Resets all events.
        /// </summary>
        public void Reset()
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // The repository decides what a reset does to the events; afterwards the
                    // change is committed.
                    handler.Events.Reset();
                    handler.Complete();
                    return;
                }
                catch (Exception e)
                {
                    log?.Error("could not reset some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }
        
        /// <inheritdoc />
        public bool NormalizeExistingPathEvents(Event pEvent)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Loads every event that shares the given event's Path, in the order the
                    // repository returns them.
                    var events = handler.Events.Find(e => e.Path == pEvent.Path).ToList();
                    // With zero or one event there is nothing to merge, so nothing is changed or
                    // committed.
                    if (events.Count < 2)
                    {
                        return true;
                    }

                    // The newest entry is the default survivor when no rule below picks another.
                    Event result = events.Last();
                    int lastDeleted = events.FindLastIndex(e => e.GetEventType() == EventType.Deleted);
                    int lastCreated = events.FindLastIndex(e => e.GetEventType() == EventType.Created);
                    // With no Created or Deleted entry, the last Moved entry is preferred, then
                    // the last Altered one.
                    if (lastDeleted == -1 && lastCreated == -1) // No Created / Deleted present
                    {
                        int lastMoved = events.FindLastIndex(e => e.GetEventType() == EventType.Moved);
                        int lastAltered = events.FindLastIndex(e => e.GetEventType() == EventType.Altered);
                        if (lastMoved != -1)
                        {
                            if (lastMoved < events.Count)
                            {
                                result = events[lastMoved];
                            }
                        }
                        else if (lastAltered != -1)
                        {
                            if (lastAltered < events.Count)
                            {
                                result = events[lastAltered];
                            }
                        }
                    }

                    // Created and Deleted outrank the earlier choice: for [Created, Altered,
                    // Deleted], lastDeleted 2 beats lastCreated 0 and the Deleted entry is kept;
                    // for [Deleted, Created, Altered], the Created entry is kept.
                    if (lastDeleted > lastCreated) // Last was deleted
                    {
                        if (lastDeleted < events.Count)
                        {
                            result = events[lastDeleted];
                        }
                    }
                    else // Last was created
                    {
                        // When both indexes are -1, this branch changes nothing, so the Moved,
                        // Altered or default choice stands.
                        if (lastCreated != -1 && lastCreated < events.Count)
                        {
                            result = events[lastCreated];
                        }
                    }

                    if (result != null)
                    {
                        // The survivor is taken out of the list so that RemoveRange deletes only
                        // the other events.
                        events.Remove(result);
                    }

                    handler.Events.RemoveRange(events);
                    // The kept event is reset to status None and saved in the same commit as the
                    // removals.
                    result.SetSyncStatus(SyncStatus.None);
                    handler.Events.Update(result);
                    handler.Complete();
                    return true;
                }
                catch (Exception e)
                {
                    log?.Error("could not reset some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }
        
        /// <inheritdoc />
        public List<Event> Delete(string pRelativePath, SyncStatus pSyncStatus)
        {
            var handler = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? handler : null)
            {
                try
                {
                    // Collects the events at the path that have the given status.
                    var result = handler.Events.GetByPathAndSyncStatus(pRelativePath, pSyncStatus);
                    
                    // A commit happens only when something matched; the possibly empty list is
                    // returned either way.
                    if(result.Any())
                    {
                        handler.Events.RemoveRange(result);
                        handler.Complete();
                    }

                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("could not Delete some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public void Dispose()
        {
            // Finalization is suppressed because disposal has already run.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base version only records disposal and does not touch continuousDatabaseConnection;
        /// subclasses override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        /// <inheritdoc />
        public bool IsLoaded { get; } = true;

        /// <inheritdoc />
        public LoadState LoadState { get; } = LoadState.Loaded;

        /// <inheritdoc />
        public event EventHandler<LoadedEventArgs> Loaded;

        /// <inheritdoc />
        public IEnumerable<LoadStateResult> LoadingState => new List<LoadStateResult>();
    }
}
