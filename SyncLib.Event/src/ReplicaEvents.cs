/*
 * Keeps the stored sync event records for a replica: it creates, updates, deletes, queries,
 * normalizes and resets them through the Events repository of a unit of work, committing with
 * Complete. Each method here that touches the database gets its unit of work from
 * GetPersistentUnitOfWork. That method returns the shared one stored by
 * OpenContinuousDatabaseConnection or, when none is open, a fresh one from the subclass's
 * GetUnitOfWork. The using statement in each method disposes only the fresh ones, so a caller that
 * opens the shared connection first runs many calls on one unit of work and later releases it with
 * CloseContinuousDatabaseConnection. Most methods log failures and rethrow them as
 * EventUpdateExceptions or EventSaveExceptions, while the Get region and Count methods let
 * exceptions pass unchanged.
 */
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.DB.UnitOfWork;
using IO.Path;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using SyncLib.Utilities;
using Models = SyncLib.DB.Models;
#pragma warning disable CS1591 // Missing XML comments

namespace SyncLib.Event
{
    /// <summary>
    /// Subclasses supply GetUnitOfWork and the two status-and-direction queries; everything else is
    /// implemented here on top of the repository calls.
    /// </summary>
    public abstract class ReplicaEvents : IReplicaEvents, IDisposable
    {

        /// <summary>
        /// Shared by all instances; every catch block writes through it before rethrowing.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ReplicaEvents));

        /// <summary>
        /// Guards the field in the open, close and lookup methods; the using checks in the other
        /// methods read continuousDatabaseConnection without taking it.
        /// </summary>
        private readonly object uowLock = new object();

        /// <summary>
        /// Each call is expected to give a new unit of work, which the calling method here disposes
        /// when no shared connection is open.
        /// </summary>
        protected abstract IBaseUnitOfWork GetUnitOfWork();
        /// <summary>
        /// Null when no shared connection is open; while set, GetPersistentUnitOfWork returns it
        /// and the using statements never dispose it.
        /// </summary>
        protected IBaseUnitOfWork continuousDatabaseConnection;
        public ReplicaEvents()
        {
        }
        /// <summary>
        /// The lock covers only the field read; a fresh unit of work is created after the lock is
        /// released, so concurrent callers without a shared connection each get their own.
        /// </summary>
        protected IBaseUnitOfWork GetPersistentUnitOfWork()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }

            }

            return GetUnitOfWork();
        }
        /// <summary>
        /// Stores a new unit of work from GetUnitOfWork as the shared one for all later calls until
        /// CloseContinuousDatabaseConnection runs; always returns true.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }

        /// <summary>
        /// Disposes and clears the shared unit of work so later calls go back to creating their
        /// own; returns true even when none was open.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }
        #region Delete

        public List<Models.Event> Delete(string relativePath)
        {
            var uow = GetPersistentUnitOfWork();
            // A null resource in a using statement is skipped, so this disposes the unit of work
            // only when it was freshly created, and a shared one stays open for the next call. The
            // same pattern appears in every method below.
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Returns whatever the repository reports as deleted for the path; a failure
                    // in the delete or in Complete lands in the catch.
                    var output = uow.Events.DeleteByPath(relativePath);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    // The original exception goes only to the log; the thrown
                    // EventUpdateExceptions carries a fixed message and no inner exception.
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public List<Models.Event> Delete(Models.Event evnt)
        {
            // Matches by evnt.Path only, through the string overload; a null evnt throws
            // NullReferenceException before any database work and outside that overload's catch.
            return Delete(evnt.Path);
        }

        public List<Models.Event> Delete(SyncStatus status)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Deletes by status through the repository and returns what it reports as
                    // removed.
                    var output = uow.Events.DeleteByStatus(status);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public List<Models.Event> Delete(RecursiveMode recursiveMode)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Same flow as the other deletes, selecting by recursive mode.
                    var output = uow.Events.DeleteByRecursiveMode(recursiveMode);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public List<Models.Event> DeleteRecursive(string relativePath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Recursive delete below the path; the overload below narrows it further by
                    // sync path type.
                    var output = uow.Events.DeleteBySyncPathRecursive(relativePath);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public List<Models.Event> DeleteRecursive(string relativePath, SyncPathType syncPath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Like the overload above, but restricted to one SyncPathType.
                    var output = uow.Events.DeleteBySyncPathRecursive(relativePath, syncPath);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public List<Models.Event> Delete(SyncPathType syncPathType)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Deletes every event the repository matches for this sync path type.
                    var output = uow.Events.DeleteBySyncPath(syncPathType);
                    uow.Complete();
                    return output;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }


        public Models.Event Delete(string relativePath, SyncPathType syncPath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Looks up one event for the path and sync type; Remove and Complete run only
                    // when it exists, so a miss returns null without a commit.
                    var evnt = uow.Events.GetByPathAndSyncPath(relativePath, syncPath);
                    if (evnt != null)
                    {
                        uow.Events.Remove(evnt);
                        uow.Complete();
                    }
                    return evnt;

                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// relativePaths must be non-null. dbEvent.SyncStatus holds the status as text, so it is
        /// compared with the enum's ToString().
        /// </summary>
        public List<Models.Event> GetNotSyncingEvents(List<string> relativePaths)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Excludes events whose SyncStatus is Syncing.
                    // Paths are matched exactly as given.
                    return uow.Events.Find(dbEvent => relativePaths.Contains(dbEvent.Path) && dbEvent.SyncStatus != SyncStatus.Syncing.ToString()).ToList();

                }
                catch (Exception ex)
                {
                    log?.Error("could not get some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }
        public List<Models.Event> GetEventAndAllChildren(string relativePath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {


                // PathKey values are compared against the lowered input in both checks below.
                relativePath = relativePath.ToLower();
                // Example: "docs" gets a trailing separator, so the query matches the folder key
                // "docs" itself and every key under it, but not a sibling such as "docsold". An
                // empty path gets no separator, and StartsWith with an empty prefix matches every
                // key.
                var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(relativePath.ToLower());
                try
                {
                    return uow.Events.Find(dbEvent => dbEvent.PathKey.StartsWith(slashedRelativePath) || dbEvent.PathKey == relativePath).ToList();

                }
                catch (Exception ex)
                {
                    log?.Error("could not get some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        #endregion

        #region Save Events
        public Models.Event Create(IEventInfo eventInfo)
        {
            // Uses eventInfo.Path as the stored path; the two-argument overload does the work.
            return Create(eventInfo.Path, eventInfo);
        }

        public Models.Event Create(string path, IEventInfo eventInfo)
        {
            try
            {
                // Getting the unit of work is inside the try, so a failure to create it is also
                // reported as EventSaveExceptions.
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    var evnt = uow.Events.Create(path, eventInfo);
                    uow.Complete();
                    return evnt;
                }
            }
            catch (Exception)
            {
                // Only a fixed message is logged here; the caught exception itself is not
                // recorded.
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        public Models.Event Create(IPath pPath, IEventInfo pEventInfo, bool pUpdateIfExists)
        {
            try
            {
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    Models.Event created = null;
                    // True calls the repository's Create, false calls CreateIfNotExists; either
                    // way only pPath.Relative is passed, and the returned event comes straight
                    // from the repository.
                    if(pUpdateIfExists)
                    {
                        created = uow.Events.Create(pPath.Relative, pEventInfo);
                    }    
                    else
                    {
                        created = uow.Events.CreateIfNotExists(pPath.Relative, pEventInfo);
                    }

                    uow.Complete();
                    return created;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        public List<Models.Event> Create(List<string> paths, IEventInfo eventInfo,bool pUpdateIfExists)
        {
            try
            {
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // The update-if-exists flag is passed to the repository unchanged; one
                    // Complete commits the whole list.
                    var result = uow.Events.Create(paths, eventInfo,pUpdateIfExists);
                    uow.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        public List<Models.Event> Create(List<IEventInfo> eventInfoList, bool pUpdateIfExists)
        {
            try
            {
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // Same as the path-list overload, but each info supplies its own data.
                    var result = uow.Events.Create(eventInfoList,pUpdateIfExists);
                    uow.Complete();
                    return result;
                }
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public bool Update(Models.Event evnt)
        {
            try
            {
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    uow.Events.Update(evnt);
                    uow.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }

        public bool UpdateStatus(string relativePath, SyncStatus status)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Status change by path goes through the repository, then one commit.
                    uow.Events.SetEventStatus(relativePath, status);
                    uow.Complete();
                    return true;

                }
                catch (Exception ex)
                {
                    log?.Error("could not reset some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        public bool UpdateStatusForAll(SyncStatus status)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Applies the status to all events in one repository call and one commit.
                    uow.Events.SetEventStatusForAll(status);
                    uow.Complete();
                    return true;

                }
                catch (Exception ex)
                {
                    log?.Error("could not reset some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
        }

        /// <summary>
        /// Returns true for an empty list without opening a unit of work. On a failed save it
        /// splits the list and retries each part through this same method, so a failing batch
        /// narrows down step by step; a single event that still fails is retried as an update. A
        /// null list throws inside the try and surfaces as EventSaveExceptions.
        /// </summary>
        public bool AddRange(List<Models.Event> events)
        {
            try
            {
                //do not add when no events are here
                if (events.Count == 0)
                {
                    return true;
                }
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // Stays 0 when the retry goes through the split batches, so that path returns
                    // true if no batch threw.
                    int result = 0;
                    try
                    {
                        uow.Events.AddRange(events);
                        // The count from Complete is kept only to decide the return value below.
                        result = uow.Complete();

                    }
                    catch
                    {
                        // Example: 10 events fail together; ChunkList gets 10 / 2 = 5, and each
                        // resulting batch re-enters AddRange, where a failing batch of 5 is split
                        // again with 5 / 2 = 2, until single events reach the else branch.
                        if (events.Count > 1)
                        {
                            //in case of a failure
                            //try saving the events again in two halves
                            var batches = events.ChunkList(events.Count / 2);
                            Exception batchError = null;
                            foreach (var batch in batches)
                            {
                                // Each half goes back through AddRange, so it gets its own unit of
                                // work, or uses the shared one if it is open, and may split again
                                // on failure. A failing half is rethrown after the others are tried.
                                try
                                {
                                    AddRange(batch);
                                }
                                catch (Exception batchEx)
                                {
                                    // Only the last failing batch's exception is kept; nested
                                    // calls wrap their errors, so it arrives as
                                    // EventSaveExceptions and is wrapped again by the outer catch.
                                    batchError = batchEx;
                                }
                            }
                            if (batchError != null)
                                throw batchError;
                        }
                        else
                        {
                            //in the unlikly case that a event exists already update it by default
                            //p.E could happen if a update/create event of a file was dispatched
                            //right after/while an initial sync is done an the changes are not prefiltered
                            uow.Events.UpdateRange(events);
                            // This Complete runs on the same unit of work whose first Complete
                            // failed, now with UpdateRange staged for the one event.
                            result = uow.Complete();

                        }

                    }
                    // Any non-negative count, including 0 from the split path, counts as success.
                    return result >= 0 ? true : false;
                }
            }
            catch (Exception ex)
            {
                log?.Error("Could not add a range of events", ex);
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
        }
        /// <summary>
        /// Copies field values from the given events onto the stored rows with the same ID and
        /// saves those rows. IDs not found in storage are skipped without error, and for an ID
        /// given twice the first occurrence wins through First. An empty list returns true without
        /// opening a unit of work.
        /// </summary>
        public bool UpdateRange(List<Models.Event> events)
        {
            try
            {
                //do not add when no events are here
                if (events.Count == 0)
                {
                    return true;
                }
                var ids = events.Select(e => e.ID).ToList();

                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // Loads the stored instances so the update is applied to rows read from this
                    // unit of work; the caller's objects are only read.
                    var dbEvents = uow.Events.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();
                    foreach (var updateEvent in dbEvents)
                    {
                        // CloneMembersTo copies from the caller's event onto the loaded one; First
                        // cannot miss, because every loaded ID came from ids.
                        events.First(e => e.ID == updateEvent.ID)
                              .CloneMembersTo(updateEvent);
                    }
                    uow.Events.UpdateRange(dbEvents);
                    uow.Complete();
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
        /// Marks every Observed event at pRelativePath or below by setting Revert to the text
        /// "True", and saves them in one UpdateRange; events of other sync types are left
        /// untouched. An empty path marks all Observed events.
        /// </summary>
        public bool RevertLocalChanges(string pRelativePath)
        {
            try
            {
                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // The prefix is lowered and given a trailing separator, so only whole path
                    // segments match.
                    var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(pRelativePath.ToLower());
                    var events = new List<Models.Event>();
                    var allObservedEvents = uow.Events.Find(e => e.GetSyncType() == SyncPathType.Observed).ToList();
                    foreach (var observedEvent in allObservedEvents)
                    {
                        // A separator is appended to each key too, so the folder itself matches:
                        // with prefix "docs" plus separator, key "docs" becomes the same string
                        // and matches, while "docs2" does not. The key is used as stored, not
                        // lowered.
                        if (PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(observedEvent.PathKey)
                            .StartsWith(slashedRelativePath))
                        {
                            // Revert holds text, so the flag is stored as bool.ToString().
                            observedEvent.Revert = true.ToString();
                            events.Add(observedEvent);
                        }
                    }
                    uow.Events.UpdateRange(events);
                    uow.Complete();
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
        /// Removes only events whose IDs are found in storage; IDs with no stored row are ignored.
        /// </summary>
        public bool RemoveRange(List<Models.Event> events)
        {
            try
            {
                //do not add when no events are here
                if (events.Count == 0)
                {
                    return true;
                }
                var ids = events.Select(e => e.ID).ToList();

                var uow = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    // Re-reading by ID means the removal acts on rows from this unit of work, not
                    // the caller's instances.
                    var dbEvents = uow.Events.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();
                    uow.Events.RemoveRange(dbEvents);
                    uow.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                log?.Error("Could not remove a range of events");
                throw new EventSaveExceptions("Failed to remove a range of events, these nodes cannot be synced");
            }
        }

        #endregion

        #region Cleanup



        /// <summary>
        /// Clears events through the repository and commits; returns true or throws
        /// EventUpdateExceptions.
        /// </summary>
        public bool Clear()
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    uow.Events.ClearEvents();
                    uow.Complete();


                }
                catch (Exception ex)
                {
                    log?.Error("could not reset some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }
            return true;
        }
        #endregion

        #region Get
        /// <summary>
        /// None of the Get methods catch, so database errors reach the caller unwrapped.
        /// </summary>
        public Models.Event GetByPath(string relativePath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {

                return uow.Events.GetByPath(relativePath);
            }
        }

        public List<Models.Event> GetAll()
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                // ToList runs before the using block ends, so the results are read while a freshly
                // created unit of work is still open.
                return uow.Events.GetAll().ToList();
            }
        }

        public List<Models.Event> GetAllByPath(string relativePath)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                return uow.Events.GetAllByPath(relativePath);
            }
        }

        public List<Models.Event> GetAllByPathKey(string pathKey)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                return uow.Events.GetAllByPathKey(pathKey);
            }
        }

        /// <summary>
        /// retuns all event for the paths (file and folders)
        /// </summary>
        /// <param name="relativePaths">the path you want to have analysed, must be normalized</param>
        public List<Models.Event> GetAllByPaths(List<string> relativePaths)
        {
            List<Models.Event> results = new List<Models.Event>();
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                // One repository query per path, with results appended in input order; a path
                // listed twice gives its events twice.
                foreach (var path in relativePaths)
                {
                    results.AddRange(uow.Events.GetAllByPath(path));
                }
            }
            return results;
        }

        public List<Models.Event> GetAllByPathKeys(List<string> pathKeys)
        {
            List<Models.Event> results = new List<Models.Event>();
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                // Same per-key loop as GetAllByPaths, using the PathKey lookup.
                foreach (var path in pathKeys)
                {
                    results.AddRange(uow.Events.GetAllByPathKey(path));
                }
            }
            return results;
        }
        #endregion
        /// <summary>
        /// creates events and exclude ignored events, if event is a duplicate it will not be added
        /// </summary>
        /// <param name="eventInfoToCreate"></param>
        /// <param name="ignoreEvents">a map of string path to the query EventSyncType.
        /// the ignored event will be ignored
        /// also it ensures that only one Observed and one Replica event eixst for a path</param>
        public List<Models.Event> Create(IEnumerable<KeyValuePair<string, IEventInfo>> eventInfoToCreate, Dictionary<string, Models.Event> ignoreEvents)
        {
            // Holds the info being processed so the error message can name it; if the failure
            // comes from the save, it names the last info in the loop.
            Models.Info.IEventInfo current = null;
            List<Models.Event> candidates = new List<Models.Event>();
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {

                try
                {

                    foreach (var eventInfo in eventInfoToCreate)
                    {
                        // The pair's Key is not read; the ignore map is looked up by the info's
                        // own PathKey.
                        var relativePath = eventInfo.Value.PathKey;
                        current = eventInfo.Value;
                        // Non-client infos are refused here; the InvalidCastException is caught
                        // below and rethrown as EventSaveExceptions naming this info, and nothing
                        // from the loop is saved.
                        if (!(current is IClientEventInfo))
                        {
                            throw new InvalidCastException("Used IServerEventInfo instead of IClientEventInfo");
                        }
                        var clientEventInfo = current as IClientEventInfo;
                        // An info is dropped only when its path is in the map and the mapped event
                        // has the same sync type. Example: the map holds "a.txt" with an Observed
                        // event; an Observed info for a.txt is skipped, a Replica info for a.txt
                        // is kept. Infos in eventInfoToCreate are not checked against each other.
                        if (!ignoreEvents.ContainsKey(relativePath) ||
                            clientEventInfo.SyncType != ignoreEvents[relativePath].GetSyncType())
                        {
                            // Sets NoSync on the caller's info object itself before the event is
                            // built from it.
                            clientEventInfo.SyncStatus = SyncStatus.NoSync;
                            var evnt = new Models.Event(clientEventInfo);
                            candidates.Add(evnt);
                        }
                    }
                    try
                    {
                        // All kept events go in one AddRange and one Complete, without the
                        // splitting retry that the AddRange method uses.
                        uow.Events.AddRange(candidates);
                        uow.Complete();

                    }
                    catch (Exception)
                    {
                        log?.Error("Failed to create events [EVENT] should fulll sync");
                        throw;
                    }
                    return candidates;
                }
                catch (Exception)
                {

                    log?.Error("Could not createAndExclude a range of events");
                    string currentString = current != null ? " current event is " + current.ToString() : "";
                    // The current info's ToString is appended only when the loop had reached an
                    // info; otherwise the message ends with the fixed text.
                    throw new EventSaveExceptions("Failed to createAndExclude a range of events, these nodes cannot be synced " + currentString);
                }
            }
        }

        public int Count()
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                return uow.Events.Count();
            }

        }
        /// <summary>
        /// The predicate is passed to the repository as an expression, unchanged.
        /// </summary>
        public int Count(System.Linq.Expressions.Expression<Func<Models.Event, bool>> predicate)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                return uow.Events.Count(predicate);
            }
        }

        #region Reset
        public void Reset()
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Repository-level reset followed by one commit; errors are wrapped as
                    // EventUpdateExceptions.
                    uow.Events.Reset();
                    uow.Complete();

                }
                catch (Exception ex)
                {
                    log?.Error("could not reset some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }

            }

        }
        #endregion
        #region Normalize
        /// <summary>
        /// all events which are not important are deleted
        /// </summary>
        public bool NormalizeExistingPathEvents(Models.Event pEvent)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Matches Path exactly, so paths differing in case or separators count as
                    // separate; positions below refer to the order Find returns.
                    var events = uow.Events.Find(e => e.Path == pEvent.Path).ToList();
                    // Zero or one event for the path needs no normalizing.
                    if (events.Count < 2)
                    {
                        return true;
                    }
                    // The default survivor is the last event found.
                    Models.Event evnt = events.Last();
                    // FindLastIndex returns -1 when absent, which the comparisons below rely on.
                    int destroyIdx = events.FindLastIndex(e => e.GetEventType() == DB.EventType.Destroy);
                    int clearSyncStatusIdx = events.FindLastIndex(e => e.GetEventType() == DB.EventType.SyncChanged);
                    //check destroy events first
                    if (destroyIdx == -1 && clearSyncStatusIdx == -1)
                    {
                        // With neither Destroy nor SyncChanged present, the last Created wins over
                        // any Updated, even a later one; without Created the last Updated wins,
                        // and otherwise the last event stays. Example: [Created, Updated] keeps
                        // the Created at index 0.
                        int createIdx = events.FindLastIndex(e => e.GetEventType() == DB.EventType.Created);
                        int updateIdx = events.FindLastIndex(e => e.GetEventType() == EventType.Updated);
                        if (createIdx != -1)
                        {
                            if (createIdx < events.Count)
                            {
                                //make sure the index is not out of bounds
                                evnt = events[createIdx];
                            }
                        }
                        else if (updateIdx != -1)
                        {
                            if (updateIdx < events.Count)
                            {
                                //make sure the index is not out of bounds
                                evnt = events[updateIdx];
                            }
                        }

                    }
                    // Runs in every case: with both at -1 this test is false and the else test
                    // fails too, so the choice above stands. Example: [Created, SyncChanged,
                    // Destroy] gives 2 > 1 and keeps Destroy; [Destroy, SyncChanged] gives 0 > 1,
                    // false, and keeps SyncChanged.
                    if (destroyIdx > clearSyncStatusIdx)
                    {
                        //an delete event has been found
                        if (destroyIdx < events.Count)
                        {
                            //make sure the index is not out of bounds
                            evnt = events[destroyIdx];
                        }
                    }
                    else if (clearSyncStatusIdx != -1 && clearSyncStatusIdx < events.Count)
                    {
                        //make sure the index is not out of bounds
                        evnt = events[clearSyncStatusIdx];
                    }
                    if (evnt != null)
                    {
                        // The survivor is taken out of the list so RemoveRange deletes only the
                        // others; it is then reset to NoSync and saved, and one Complete commits
                        // both steps.
                        events.Remove(evnt);
                    }
                    uow.Events.RemoveRange(events);
                    evnt.SetSyncStatus(SyncStatus.NoSync);
                    uow.Events.Update(evnt);
                    uow.Complete();
                    return true;

                }
                catch (Exception ex)
                {
                    log?.Error("could not reset some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }

        }
        #endregion

        #region db



        public List<Models.Event> Delete(string pRelativePath, SyncStatus pSyncStatus)
        {
            var uow = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uow : null)
            {
                try
                {
                    // Returns the matched list even when empty; Complete runs only if something
                    // matched.
                    var events = uow.Events.GetByPathAndSyncStatus(pRelativePath, pSyncStatus);
                    if (events.Any())
                    {
                        uow.Events.RemoveRange(events);
                        uow.Complete();
                    }
                    return events;
                }
                catch (Exception ex)
                {
                    log?.Error("could not Delete some event evens might be invalid", ex);
                    throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
                }
            }

        }
        #endregion

        #region status change

        /// <summary>
        /// Implemented by subclasses.
        /// </summary>
        public abstract List<Models.Event> GetEventByStatusAndDirection(IEventInfo info);

        public abstract List<Models.Event> GetEventByStatusAndDirectionWithPrio(IEventInfo info);



        #endregion
        #region IDisposable Support

        /// <summary>
        /// Set once by Dispose(bool) so repeated calls return early; subclasses overriding
        /// Dispose(bool) can read it.
        /// </summary>
        protected bool disposed = false;

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps the finalizer from calling Dispose(false) after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the flag; the shared unit of work is released through
        /// CloseContinuousDatabaseConnection, not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        ~ReplicaEvents()
        {
            // Runs only if Dispose was not called; passes false so overrides know they run from
            // the finalizer.
            Dispose(false);
        }
        #endregion
    }
}
