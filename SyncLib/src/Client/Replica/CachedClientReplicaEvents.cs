/*
 * Keeps an in-memory cache of sync events in step with the client database's event table: reads
 * are answered from the cache, and every write goes to the database first. Each write method takes
 * a shared write lock and gets a unit of work. That is the long-lived one if a continuous
 * connection is open, or else a fresh one the method disposes. The method commits, and only then
 * applies the change to the cache, often checking that database and cache removed the same number
 * of events. The cache has a primary key and a set of alternate keystores built from path, sync
 * type, status, direction and priority, so most lookups are key matches rather than scans. Load
 * must run before reads return anything, and Validate compares database and cache counts after
 * several operations, pruning duplicate rows and reloading when they differ.
 */
using DB.Repository;
using DB.UnifOfWork;
using IO.Path;
using Logging;
using DaldeNor;
using Sync.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SyncLib.Client.DB;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    /// <summary>
    /// Writers serialize on writeLock while the read methods go straight to the cache without it,
    /// so a reader may run between a database commit and the matching cache update.
    /// </summary>
    public class CachedClientReplicaEvents : IClientReplicaEvents, ILoadable
    {
        /// <summary>
        /// True only after a load attempt finished successfully; both an in-progress and a failed
        /// load leave it false.
        /// </summary>
        public bool IsLoaded { get => loadState == LoadState.Loaded; }
        private LoadState loadState { get; set; }
        /// <summary>
        /// Always a single entry carrying the runtime type (a subclass reports its own type) and
        /// the current load state.
        /// </summary>
        public IEnumerable<LoadStateResult> LoadingState
        {
            get => new List<LoadStateResult>() { new LoadStateResult() { Type = GetType(), State = loadState } };
        }

        /// <summary>
        /// A string representaion used to lookup the path keystore in the cache.
        /// </summary>
        protected static readonly string PATH_KEYSTORE_NAME = "Path";

        /// <summary>
        /// A string representaion used to lookup the parent keystore in the cache.
        /// </summary>
        protected static readonly string PARENT_KEYSTORE_NAME = "Parent";

        /// <summary>
        /// A string representaion used to lookup the pathkey keystore in the cache.
        /// </summary>
        protected static readonly string PATH_KEY_KEYSTORE_NAME = "PathKey";

        /// <summary>
        /// A string representaion used to lookup the name keystore in the cache.
        /// </summary>
        protected static readonly string WORKSPACE_KEYSTORE_NAME = "Workspace";

        /// <summary>
        /// A string representaion used to lookup the status keystore in the cache.
        /// </summary>
        protected static readonly string SYNCSTATUS_KEYSTORE_NAME = "Syncstatus";

        /// <summary>
        /// A string representaion used to lookup the sync path keystore in the cache.
        /// </summary>
        protected static readonly string SYNCPATHTYPE_KEYSTORE_NAME = "SyncPathType";

        /// <summary>
        /// A string representaion used to lookup the sync path keystore in the cache.
        /// </summary>
        protected static readonly string NOT_SYNCING_KEYSTORE_NAME = "NotSyncing";

        /// <summary>
        /// A string representaion used to lookup the recursive mode keystore in the cache.
        /// </summary>
        protected static readonly string RECURSIVE_MODE_KEYSTORE_NAME = "RecursiveMode";

        /// <summary>
        /// A string representaion used to lookup the path and sync type keystore in the cache.
        /// </summary>
        protected static readonly string PATH_AND_SYNCTYPE_KEYSTORE_NAME = "PathAndSyncType";

        /// <summary>
        /// A string representaion used to lookup the path and sync type keystore in the cache.
        /// </summary>
        protected static readonly string PATH_AND_SYNCSTATUS_KEYSTORE_NAME = "PathAndSyncStatusType";

        /// <summary>
        /// A string representaion used to lookup the path and is nor syncing keystore in the cache.
        /// </summary>
        protected static readonly string PATH_AND_NOT_SYNCING_KEYSTORE_NAME = "PathAndNotSyncing";

        /// <summary>
        /// A string representaion used to lookup the status and direction keystore in the cache.
        /// </summary>
        protected static readonly string STATUS_AND_DIRECTION_KEYSTORE_NAME = "StatusAndDirection";

        /// <summary>
        /// A string representaion used to lookup the status, direction and priority keystore in the cache.
        /// </summary>
        protected static readonly string STATUS_AND_DIRECTION_PRIO_KEYSTORE_NAME = "StatusAndDirectionPrio";
        /// <summary>
        /// Static, so every instance logs through the same logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(CachedClientReplicaEvents));

        /// <summary>
        /// When set, every method reuses this unit of work and none of them dispose it; only
        /// CloseContinuousDatabaseConnection does. Assigned under uowLock.
        /// </summary>
        protected IClientUnitOfWork continuousDatabaseConnection;

        /// <summary>
        /// Supplies the fresh units of work that GetUnitOfWork hands out.
        /// </summary>
        private readonly IClientUnitOfWorkProvider clientUnitOfWorkProvider;

        /// <summary>
        /// Set once Dispose(bool) has run, so a second dispose returns at once.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Backing field; most code reads it through eventCache and so through cacheLoadLock, while
        /// Load, SetupCache and Dispose use the field directly.
        /// </summary>
        protected BraberiaCache<string, Event> _eventCache;


        /// <summary>
        /// Raised after a load succeeds with the elapsed time and a null error, or after the final
        /// retry fails with that exception; failed attempts that still have retries left raise
        /// nothing.
        /// </summary>
        public event EventHandler<LoadedEventArgs> Loaded;

        /// <summary>
        /// Takes cacheLoadLock only to read the reference, so a caller waits while Load is clearing
        /// and refilling, but then uses the cache without holding any lock.
        /// </summary>
        protected BraberiaCache<string, Event> eventCache
        {
            get
            {
                lock (cacheLoadLock)
                {
                    return _eventCache;
                }
            }
        }

        /// <summary>
        /// Serializes all database-and-cache writes; C# locks are reentrant, so AddRange can call
        /// itself recursively while holding it, and Validate can reload from inside a write.
        /// </summary>
        private readonly object writeLock = new object();
        /// <summary>
        /// Guards reads and assignments of continuousDatabaseConnection.
        /// </summary>
        private readonly object uowLock = new object();
        /// <summary>
        /// Held by Load for the whole clear-and-refill, so readers going through eventCache block
        /// until the cache is whole again.
        /// </summary>
        private readonly object cacheLoadLock = new object();

        /// <summary>
        /// Only builds the empty, indexed cache; nothing is read from the database until Load or
        /// LoadAsync runs.
        /// </summary>
        public CachedClientReplicaEvents(IClientUnitOfWorkProvider pClientUnitOfWorkProvider)
        {
            this.clientUnitOfWorkProvider = pClientUnitOfWorkProvider;
            SetupCache();
        }

        /// <summary>
        /// Registers the primary key function and the alternate keystores; each function turns an
        /// event into the key text that later lookups and bulk removals must reproduce exactly.
        /// </summary>
        private void SetupCache()
        {
            // SaveChangedExplicit is false here, yet the write methods below still call
            // SaveChanges after most cache changes.
            var t = new BraberiaCacheDesc
            {
                ReturnCopies = true,
                SaveChangedExplicit = false
            };

            _eventCache = new BraberiaCache<string, Event>(t);

            // The primary key is path, sync type and event type joined with no separator; for
            // example, path "docs/a.txt", sync type LocalChange and event type Moved give
            // "docs/a.txtLocalChangeMoved". Delete(Event) and Delete(string, SyncPathType) rebuild
            // this same text to remove entries, so the three must stay in step.
            _eventCache.SetDefaultKeyFunction((e) => { return $"{e.Path}{e.GetSyncType()}{e.GetEventType()}"; });

            // A null path maps to "", which is why GetByPath and GetAllByPath turn a null argument
            // into "" to find events whose Path is null.
            _eventCache.AddAltKeystore(PATH_KEYSTORE_NAME, (_k, e) => { return e.Path ?? ""; });

            _eventCache.AddAltKeystore(PATH_KEY_KEYSTORE_NAME, (_k, e) => { return e.PathKey ?? ""; });

            _eventCache.AddAltKeystore(RECURSIVE_MODE_KEYSTORE_NAME, (_k, e) => { return e.RecursiveMode ?? ""; });

            // Keyed by the status text; Delete(SyncStatus) removes with status.ToString(), so both
            // sides must format the status the same way.
            _eventCache.AddAltKeystore(SYNCSTATUS_KEYSTORE_NAME, (_k, e) => { return e.GetSyncStatus().ToString() ?? ""; });

            _eventCache.AddAltKeystore(SYNCPATHTYPE_KEYSTORE_NAME, (_k, e) => { return e.GetSyncType().ToString() ?? ""; });

            // Path followed by sync type text, the format DeleteRecursive(string, SyncPathType)
            // builds for each path it removes.
            _eventCache.AddAltKeystore(PATH_AND_SYNCTYPE_KEYSTORE_NAME, (_k, e) => { return $"{e.Path}{e.GetSyncType()}"; });

            // Path followed by status text; Delete(string, SyncStatus) builds pRelativePath +
            // pSyncStatus to match, e.g. "docs/a.txt" and ToSync give "docs/a.txtToSync".
            _eventCache.AddAltKeystore(PATH_AND_SYNCSTATUS_KEYSTORE_NAME, (_k, e) => { return $"{e.Path}{e.GetSyncStatus()}"; });

            // Path followed by "True" when the status is anything other than Syncing and "False"
            // otherwise; GetNotSyncingEvents looks up path plus "True".
            _eventCache.AddAltKeystore(PATH_AND_NOT_SYNCING_KEYSTORE_NAME, (_k, e) => { return $"{e.Path}{e.GetSyncStatus() != SyncStatus.Syncing}"; });

            // Status text then direction text, matched by GetEventByStatusAndDirection.
            _eventCache.AddAltKeystore(STATUS_AND_DIRECTION_KEYSTORE_NAME, (_k, e) => { return $"{e.GetSyncStatus()}{e.GetSyncDirection().ToString()}"; });

            // As the previous keystore with the priority flag appended as "True" or "False",
            // matched by GetEventByStatusAndDirectionWithPrio.
            _eventCache.AddAltKeystore(STATUS_AND_DIRECTION_PRIO_KEYSTORE_NAME, (_k, e) => { return $"{e.GetSyncStatus()}{e.GetSyncDirection().ToString()}{e.IsHighPriority.ToString()}"; });
        }

        public void Load()
        {
            // Five retries means up to six attempts in all before the load is marked failed.
            Load(5);
        }

        /// <summary>
        /// Rebuilds the cache from every database event. On any exception, including one thrown
        /// from Validate, it calls itself with one fewer retry: starting at 5, attempts run with 5,
        /// 4, 3, 2, 1 and 0, and only a failure at 0 logs an error, sets LoadingFailed and raises
        /// Loaded with the exception. Validate calls Load(0), so a reload from there gets exactly
        /// one attempt.
        /// </summary>
        private void Load(int pRetries = 5)
        {
            // Each attempt has its own stopwatch, so the time reported in Loaded covers only the
            // last attempt.
            var sw = new Stopwatch();

            try
            {
                var work = GetPersistentUnitOfWork();

                // Disposes the unit of work only when it was made fresh for this call; a using
                // statement on null is allowed and disposes nothing, so an open continuous
                // connection survives. Each database-touching method below follows the same
                // pattern.
                using (continuousDatabaseConnection == null ? work : null)
                {
                    lock (cacheLoadLock)
                    {
                        // Set inside the lock, so IsLoaded reads false while the cache is being
                        // emptied and refilled.
                        loadState = LoadState.Loading;

                        sw.Start();
                        // Clearing before refilling drops cached events whose rows are no longer
                        // in the database.
                        _eventCache.Clear();
                        _eventCache.SaveChanges();

                        var events = work.Events.GetAll().ToList();

                        _eventCache.SetRange(events);
                        _eventCache.SaveChanges();

                        sw.Stop();

                        loadState = LoadState.Loaded;
                    }

                    // Raised after leaving cacheLoadLock, so handlers can read the cache without
                    // waiting on this load.
                    Loaded?.Invoke(this, new LoadedEventArgs(sw.Elapsed, null));

                    // With pReloadOnError false, a count mismatch found right after loading
                    // triggers another reload only if duplicate rows were actually pruned.
                    Validate(work, false);
                }
            }
            catch (Exception e)
            {
                if (pRetries > 0)
                {
                    log.Debug($"Loading CachedReplicaEvents failed. Retries left: {pRetries - 1}", e);
                    Load(pRetries - 1);
                }
                else
                {
                    log.Error("Error loading CachedReplicaEvents. Retries failed", e);
                    loadState = LoadState.LoadingFailed;
                    Loaded?.Invoke(this, new LoadedEventArgs(sw.Elapsed, e));
                }
            }
        }

        /// <summary>
        /// Runs the blocking Load on a thread-pool thread; Load catches its own exceptions and
        /// reports failure through loadState and Loaded rather than through the task.
        /// </summary>
        public async Task LoadAsync()
        {
            await Task.Run(new Action(() =>
            {
                Load();
            }));
        }

        /// <summary>
        /// Virtual so a subclass can supply units of work from another source.
        /// </summary>
        protected virtual IClientUnitOfWork GetUnitOfWork()
        {
            return clientUnitOfWorkProvider.Get();
        }

        /// <summary>
        /// Returns the open continuous connection, or else a new unit of work that the caller is
        /// responsible for disposing.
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

            return GetUnitOfWork();
        }

        /// <summary>
        /// Replaces the field with a new unit of work under uowLock and returns true in every case.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork();
            }

            return true;
        }

        /// <summary>
        /// Disposes and clears the continuous unit of work, so later calls open and dispose a fresh
        /// one per operation; returns true whether or not one was open.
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
            }

            return true;
        }

        /// <summary>
        /// Delete all events with the given relative path.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> Delete(string relativePath)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null? work : null)
                {
                    try
                    {
                        // The repository both selects and removes the rows; its returned list is
                        // what the cache removal count is checked against and what the caller
                        // receives.
                        var eventsToDelete = work.Events.DeleteByPath(relativePath);

                        // The cache is touched only when the commit reports changed rows; with
                        // zero rows the repository's list is returned unchanged.
                        if (work.Complete() > 0)
                        {
                            // Collects the Path of each cached event found under this path, which
                            // are the keys for the bulk removal; an event count of three yields
                            // the same path three times.
                            var eventKeys = eventCache.GetAllFromKey(relativePath, PATH_KEYSTORE_NAME).Select((e) => { return e.Path.ToString(); }).ToList();

                            var removedFromCache = eventCache.RemoveAllForAltKeys(eventKeys, PATH_KEYSTORE_NAME);

                            // A count mismatch throws even though the database delete already
                            // committed; the catch below turns it into EventUpdateExceptions.
                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        // Every failure, including the mismatch check, is logged with its cause
                        // but rethrown as EventUpdateExceptions carrying only the message.
                        CachedClientReplicaEvents.log?.Error("Could not delete by relativepath " + relativePath + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete by relativepath " + relativePath + ", some event evens might be invalid");
                    }

                }
            }
        }

        /// <summary>
        /// Delete a single event with a given path.
        /// </summary>
        /// <param name="pEvent"></param>
        /// <returns>True if the event was deleted</returns>
        public bool Delete(Event pEvent)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        bool hasDeletedEvent = false;
                        // Removes the caller's event object through the repository; the commit's
                        // row count decides whether the cache is touched.
                        work.Events.Remove(pEvent);

                        int rowsAffected = work.Complete();
                        if (rowsAffected > 0)
                        {
                            Event deletedEvent;

                            // Rebuilds the primary key from pEvent, so the event must carry the
                            // same path, sync type and event type it was cached under.
                            eventCache.Remove($"{pEvent.Path}{pEvent.GetSyncType()}{pEvent.GetEventType()}", out deletedEvent);

                            // A committed database delete with no cached entry is reported as an
                            // exception, which the catch wraps as EventUpdateExceptions.
                            if (deletedEvent is null)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {rowsAffected} from DB but did not delete anything from cache for path [{pEvent.Path}]");
                            }

                            hasDeletedEvent = true;
                        }

                        // False when the commit changed no rows; the cache is then left alone.
                        return hasDeletedEvent;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete Event with path " + pEvent.Path + ", some events may be invalid", e);
                        throw new EventUpdateExceptions("Could not delete Event with path " + pEvent.Path + ", some events may be invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Delete a set of events with respecting SyncStatus.
        /// </summary>
        /// <param name="status"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> Delete(SyncStatus status)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository deletes every row with this status and returns them for
                        // the count check.
                        var eventsToDelete = work.Events.DeleteByStatus(status);

                        if (work.Complete() > 0)
                        {
                            // Removes every cached event whose status text matches; for example,
                            // SyncStatus.ToSync removes all events keyed "ToSync".
                            var removedFromCache = eventCache.RemoveAllForAltKey(status.ToString(), SYNCSTATUS_KEYSTORE_NAME);
                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete by syncstatus " + status.ToString() + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete by syncstatus " + status.ToString() + ", some event evens might be invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Delete a set of events with respecting Sync Type.
        /// </summary>
        /// <param name="syncPathType"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> Delete(SyncPathType syncPathType)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository deletes every row of this sync type and returns them for
                        // the count check.
                        var eventsToDelete = work.Events.DeleteBySyncPath(syncPathType);

                        if (work.Complete() > 0)
                        {
                            // Removal uses the sync type text keystore, so the cache must hold the
                            // same set the repository deleted or the count check throws.
                            var removedFromCache = eventCache.RemoveAllForAltKey(syncPathType.ToString(), SYNCPATHTYPE_KEYSTORE_NAME);
                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete by syncpathtype " + syncPathType.ToString() + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete by syncpathtype " + syncPathType.ToString() + ", some event evens might be invalid");
                    }

                }
            }
        }

        /// <summary>
        /// Delete a set of events with respecting Sync Mode.
        /// </summary>
        /// <param name="recursiveMode"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> Delete(RecursiveMode recursiveMode)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository deletes every row with this recursive mode and returns
                        // them.
                        var eventsToDelete = work.Events.DeleteByRecursiveMode(recursiveMode);

                        if (work.Complete() > 0)
                        {
                            // Uses the enum's text, which must equal the RecursiveMode string
                            // stored on each event for the keystore to match.
                            var removedFromCache = eventCache.RemoveAllForAltKey(recursiveMode.ToString(), RECURSIVE_MODE_KEYSTORE_NAME);
                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete by recursiveMode " + recursiveMode.ToString() + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete by recursiveMode " + recursiveMode.ToString() + ", some event evens might be invalid");
                    }

                }
            }
        }

        /// <summary>
        /// Delete all events with respecting path recursive.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> DeleteRecursive(string relativePath)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository chooses which rows lie under relativePath; the cache has
                        // no prefix index, so removal below goes path by path over the deleted
                        // rows.
                        var eventsToDelete = work.Events.DeleteBySyncPathRecursive(relativePath);

                        if (work.Complete() > 0)
                        {
                            var eventKeys = eventsToDelete.Select((e) => { return e.Path; }).ToList();

                            var removedFromCache = new List<Event>();

                            // Each deleted row's exact Path removes all cached events with that
                            // path; the summed removals must equal the database count or the
                            // method throws.
                            foreach (var key in eventKeys)
                            {
                                var removed = eventCache.RemoveAllForAltKey(key.ToString(), PATH_KEYSTORE_NAME);

                                removedFromCache.AddRange(removed);
                            }

                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete recursive " + relativePath + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete recursive " + relativePath + ", some event evens might be invalid");
                    }

                }
            }
        }

        /// <summary>
        /// Delete all events with respecting path and sync type recursive.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> DeleteRecursive(string relativePath, SyncPathType syncPathType)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Same as the single-argument recursive delete but limited to one sync
                        // type.
                        var eventsToDelete = work.Events.DeleteBySyncPathRecursive(relativePath, syncPathType);

                        if (work.Complete() > 0)
                        {
                            var eventKeys = eventsToDelete.Select((e) => { return e.Path; }).ToList();

                            var removedFromCache = new List<Event>();

                            foreach (var key in eventKeys)
                            {
                                // Path-and-type key, e.g. "docs/a.txt" with LocalChange gives
                                // "docs/a.txtLocalChange", so only that sync type is removed from
                                // the cache at each path.
                                var removed = eventCache.RemoveAllForAltKey($"{key}{syncPathType}", PATH_AND_SYNCTYPE_KEYSTORE_NAME);

                                removedFromCache.AddRange(removed);
                            }

                            if (eventsToDelete.Count != removedFromCache.Count)
                            {
                                throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not delete recursive by syncpathtype " + syncPathType.ToString() + " path " + relativePath + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not delete recursive by syncpathtype " + syncPathType.ToString() + " path " + relativePath + ", some event evens might be invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Delete a single event with a given relativePath and SyncPathType.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="syncPath"></param>
        /// <returns>The deleted event, null if none was found</returns>
        public Event Delete(string relativePath, SyncPathType syncPath)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Looks up one row by path and sync type; when none exists nothing is
                        // removed and null is returned.
                        var statusToDelete = work.Events.GetByPathAndSyncPath(relativePath, syncPath);

                        if (statusToDelete != null)
                        {
                            work.Events.Remove(statusToDelete);
                            // The commit's row count is not checked; the cache removal runs in
                            // either case.
                            work.Complete();

                            // The out argument overwrites statusToDelete, so the returned event is
                            // the object the cache hands back from its removal rather than the
                            // database entity.
                            if (eventCache.Remove($"{statusToDelete.Path}{statusToDelete.GetSyncType()}{statusToDelete.GetEventType()}", out statusToDelete))
                            {
                                eventCache.SaveChanges();
                            }
                        }

                        return statusToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error($"Could not delete by relativepath {relativePath} and SyncPathType {syncPath}, some event evens might be invalid", e);
                        throw new EventUpdateExceptions($"Could not delete by relatiovepath {relativePath} and SyncPathType {syncPath}, some event evens might be invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Get all events with respecting given relative paths.
        /// </summary>
        /// <param name="relativePaths"></param>
        /// <returns>List of events</returns>
        public List<Event> GetNotSyncingEvents(List<string> relativePaths)
        {
            var events = new List<Event>();

            foreach (var path in relativePaths)
            {
                // Each path is combined with "True" to hit the not-syncing keystore, so only
                // events whose status is not Syncing are gathered, in the order of relativePaths.
                var ev = eventCache.GetAllFromKey($"{path}{true.ToString()}", PATH_AND_NOT_SYNCING_KEYSTORE_NAME).ToList();

                events.AddRange(ev);
            }

            return events;
        }

        /// <summary>
        /// Get all <see cref="Event"/> with a given relative path and recursively adds their children to the result.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>List of events, empty if non existing.</returns>
        public List<Event> GetEventAndAllChildren(string relativePath)
        {
            // Lowercased so both the exact key and the prefix compare against PathKey in lower
            // case.
            relativePath = relativePath.ToLower();

            var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(relativePath.ToLower());

            try
            {
                // A predicate scan over the cache: the slashed prefix matches entries below the
                // folder, and the equality test matches the folder's own entry, whose key has no
                // trailing separator.
                return eventCache.GetAll((e) => { return (e.PathKey.StartsWith(slashedRelativePath) || e.PathKey == relativePath); }, PATH_KEYSTORE_NAME).ToList();
            }
            catch (Exception e)
            {
                // Failures inside the scan, such as a cached event with a null PathKey, are logged
                // and rethrown as EventUpdateExceptions.
                CachedClientReplicaEvents.log?.Error("could not get some event evens might be invalid", e);
                throw new EventUpdateExceptions("Failed to Update a range of events, are invalide");
            }
        }

        /// <summary>
        /// Creates and inserts item in cache and db using given IEventInfo.
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public Event Create(IEventInfo eventInfo)
        {
            // Uses the info's own Path as the relative path for the create.
            return Create(eventInfo.Path, eventInfo);
        }

        /// <summary>
        /// Creates and inserts item in cache and db using relativePath and IEventInfo.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public Event Create(string path, IEventInfo eventInfo)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // The repository creates or updates the row for this path; a null result
                        // leaves the cache untouched and is returned to the caller.
                        var item = work.Events.Create(path, eventInfo);

                        work.Complete();

                        if (item != null)
                        {
                            // Cached under its primary key only after the commit.
                            eventCache.Set(item);
                            eventCache.SaveChanges();
                        }

                        return item;
                    }
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not create an event for path " + path + ".");
                    throw new EventSaveExceptions("Could not create an event for path " + path + ".");
                }
            }
        }

        public Event Create(IPath pPath, IEventInfo pEventInfo, bool pUpdateIfExists)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        Event item = null;

                        // pUpdateIfExists chooses between the repository's Create and
                        // CreateIfNotExists; either may return null, in which case the cache is
                        // left unchanged.
                        if (pUpdateIfExists)
                        {
                            item = work.Events.Create(pPath.Relative, pEventInfo);
                        }
                        else
                        {
                            item = work.Events.CreateIfNotExists(pPath.Relative, pEventInfo); 
                        }

                        work.Complete();

                        if (item != null)
                        {
                            eventCache.Set(item);
                            eventCache.SaveChanges();
                        }

                        return item;
                    }
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not create an event for path " + pPath.Relative + ".");
                    throw new EventSaveExceptions("Could not create an event for path " + pPath.Relative + ".");
                }
            }
        }

        public List<Event> Create(List<string> paths, IEventInfo eventInfo, bool pUpdateIfExists)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // The whole list is created in one commit; an empty result skips the
                        // cache.
                        var events = work.Events.Create(paths, eventInfo, pUpdateIfExists);
                        work.Complete();

                        if (events.Count > 0)
                        {
                            eventCache.SetRange(events);
                            eventCache.SaveChanges();
                        }

                        return events;
                    }
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not add a range of events");
                    throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
                }
            }
        }

        public List<Event> Create(List<IEventInfo> eventInfoList, bool pUpdateIfExists)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // Same single-commit batch as the path-list overload, driven by one info
                        // per event.
                        var events = work.Events.Create(eventInfoList, pUpdateIfExists);
                        work.Complete();

                        if (events.Count > 0)
                        {
                            eventCache.SetRange(events);
                            eventCache.SaveChanges();
                        }

                        return events;
                    }
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not add a range of events");
                    throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
                }
            }
        }


        /// <summary>
        /// Update Event in cache that's associated with the db model.
        /// </summary>
        /// <param name="evnt"></param>
        /// <returns></returns>
        public bool Update(Event evnt)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                     {
                        // The cache is updated only if the commit changed rows, so a no-op update
                        // leaves the cached copy as it was; the method returns true either way.
                        work.Events.Update(evnt);

                        if (work.Complete() > 0)
                        {
                            eventCache.Update(evnt);
                            eventCache.SaveChanges();
                        }

                        return true;
                    }

                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not update an event with path: " + evnt.Path);
                    throw new EventSaveExceptions("Could not update an event with path: " + evnt.Path);
                }
            }
        }

        /// <summary>
        /// Update sync status of Event in cache that's associated with the db model.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool UpdateStatus(string relativePath, SyncStatus status)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository returns the changed event, or null when nothing matched;
                        // null still returns true without touching the cache.
                        var statusUpdated = work.Events.SetEventStatus(relativePath, status);

                        work.Complete();

                        if (statusUpdated != null)
                        {
                            eventCache.Update(statusUpdated);
                            eventCache.SaveChanges();
                        }

                        return true;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not set Syncstatus " + status.ToString() + " for relativePath " + relativePath, e);
                        throw new EventUpdateExceptions("Could not set Syncstatus " + status.ToString() + " for relativePath " + relativePath);
                    }
                }
            }
        }

        /// <summary>
        /// Update sync status for all Events in cache that's associated with the db model.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool UpdateStatusForAll(SyncStatus status)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Only the events the repository reports as changed are pushed into the
                        // cache.
                        var updatedStatus = work.Events.SetEventStatusForAll(status);

                        work.Complete();

                        if (updatedStatus.Count > 0)
                        {
                            eventCache.UpdateRange(updatedStatus);
                            eventCache.SaveChanges();
                        }

                        return true;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not set Syncstatus for all events to " + status.ToString() + ", some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Could not set Syncstatus for all events to " + status.ToString() + ", some event evens might be invalid");
                    }
                }
            }
        }


        /// <summary>
        /// Add a range of Events to the cache and db model.
        /// </summary>
        /// <param name="events"></param>
        /// <returns></returns>
        public bool AddRange(List<Event> events)
        {
            lock (writeLock)
            {
                try
                {
                    // Empty input returns true before any database work.
                    if (events.Count == 0)
                    {
                        return true;
                    }

                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        int rowsAffected = 0;

                        try
                        {
                            // First attempt inserts the whole batch with a single commit.
                            work.Events.AddRange(events);
                            rowsAffected = work.Complete();
                        }
                        catch
                        {
                            // On failure, a batch of two or more is split into chunks of Count/2
                            // and each chunk re-enters AddRange, so failures keep halving until
                            // single events remain; e.g. 5 events use chunk size 2, and a failing
                            // pair splits into chunks of 1. Each recursive call commits and caches
                            // its own events, so chunks that succeed stay saved even when another
                            // fails.
                            if (events.Count > 1)
                            {
                                Exception chunkError = null;
                                foreach (var subList in events.ChunkList(events.Count / 2))
                                {
                                    // A failing chunk is rethrown only after the others are tried.
                                    try
                                    {
                                        AddRange(subList);
                                    }
                                    catch (Exception chunkEx)
                                    {
                                        chunkError = chunkEx;
                                    }
                                }
                                // After every chunk was tried, the last chunk error stored
                                // propagates to the outer catch and becomes EventSaveExceptions;
                                // earlier chunk errors are replaced by later ones.
                                if (chunkError != null)
                                    throw chunkError;
                                //leave this method since our only responisibility is the whole list
                                return true;
                            }
                            else
                            {
                                // A single event that failed to insert is written with UpdateRange
                                // on the same unit of work instead.
                                work.Events.UpdateRange(events);
                                rowsAffected = work.Complete();
                            }
                        }

                        // Reached only for the whole-batch or single-event path; the chunked path
                        // already cached inside its recursive calls and returned.
                        if (rowsAffected > 0)
                        {
                            eventCache.SetRange(events);
                            eventCache.SaveChanges();
                        }

                        // Returns whether the commit reported a non-negative row count.
                        return rowsAffected >= 0;
                    }
                }
                catch (Exception e)
                {
                    CachedClientReplicaEvents.log?.Error("Could not add a range of events", e);
                    throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
                }
            }
        }

        /// <summary>
        /// Update a range of Events to the cache and db model.
        /// </summary>
        /// <param name="events"></param>
        /// <returns></returns>
        public bool UpdateRange(List<Event> events)
        {
            lock (writeLock)
            {
                try
                {
                    if (events.Count == 0)
                    {
                        return true;
                    }

                    // IDs link the caller's events to the database rows they update.
                    var ids = events.Select((e) => { return e.ID; }).ToList();

                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // Loads the matching rows so the changes are applied to entities this unit
                        // of work tracks; incoming events with no row are skipped here but still
                        // reach the cache below.
                        var dbevents = work.Events.Find((dbEvent) => ids.Contains(dbEvent.ID)).ToList();

                        foreach (var updateEvent in dbevents)
                        {
                            // Picks the caller's event for each loaded row by ID; if the input
                            // repeats an ID, the first occurrence wins.
                            var evnt = events.First((e) => { return e.ID == updateEvent.ID; });

                            // Copies the caller's values onto the tracked row so UpdateRange sends
                            // those values.
                            evnt.CloneMembersTo(updateEvent);
                        }

                        work.Events.UpdateRange(dbevents);

                        if (work.Complete() > 0)
                        {
                            // The cache is updated with the caller's objects, not with the
                            // database rows.
                            eventCache.UpdateRange(events);
                            eventCache.SaveChanges();
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not update a range of events");
                    throw new EventSaveExceptions("Failed to update a range of events, these nodes cannot be synced");
                }
            }
        }

        /// <summary>
        /// Marks as revert for an revert.
        /// </summary>
        /// <param name="pRelativePath"></param>
        /// <returns></returns>
        public bool RevertLocalChanges(string pRelativePath)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // Lowercased and given a trailing separator, so "Docs" becomes a prefix
                        // that matches the slashed key of "docs" itself and keys of entries below
                        // it.
                        var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(pRelativePath.ToLower());

                        var dbevents = new List<Event>();

                        //filter only the localchanges
                        var localChanges = work.Events.Find((e) => e.SyncType == "LocalChange").ToList();

                        // Scans only the LocalChange rows just read from the database, not the
                        // cache.
                        foreach (var localChange in localChanges)
                        {
                            // Each key gets the same trailing separator treatment so a folder's
                            // own entry matches its own prefix.
                            var path = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(localChange.PathKey);

                            if (path.StartsWith(slashedRelativePath))
                            {
                                // Revert is stored as text, set here to "True".
                                localChange.Revert = true.ToString();

                                dbevents.Add(localChange);
                            }
                        }

                        // Matched rows are sent as one update; with no matches the commit changes
                        // nothing and the cache is skipped.
                        work.Events.UpdateRange(dbevents);

                        if (work.Complete() > 0)
                        {
                            eventCache.UpdateRange(dbevents);
                            eventCache.SaveChanges();
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not update a range of events");
                    throw new EventSaveExceptions("Failed to update a range of events, these nodes cannot be synced");
                }
            }
        }

        /// <summary>
        /// Removes a range of Events from the cache and db model.
        /// </summary>
        /// <param name="events"></param>
        /// <returns></returns>
        public bool RemoveRange(List<Event> events)
        {
            lock (writeLock)
            {
                try
                {
                    if (events.Count == 0)             
                    {
                        return true;
                    }

                    // IDs link the caller's events to the database rows to delete.
                    var ids = events.Select((e) => { return e.ID; }).ToList();

                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // Database rows are found by ID, while the cache below removes the
                        // caller's objects, so those must match cached entries.
                        var dbEvents = work.Events.Find((dbEvent) => ids.Contains(dbEvent.ID)).ToList();

                        work.Events.RemoveRange(dbEvents);

                        if (work.Complete() > 0)
                        {
                            eventCache.RemoveRange(events);
                            eventCache.SaveChanges();
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log?.Error("Could not remove a range of events");
                    throw new EventSaveExceptions("Failed to remove a range of events, these nodes cannot be synced");
                }
            }
        }

        public bool Clear()
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Wipes the event table, then the cache, then runs Validate with reload on
                        // mismatch; both counts should be zero at that point.
                        work.Events.ClearEvents();

                        work.Complete();

                        eventCache.Clear();

                        eventCache.SaveChanges();

                        Validate(work);
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not clear events, some event evens might be invalid", e);
                        throw new EventUpdateExceptions("Failed to clear events, are invalid");
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Get all events from database that aren't locked.
        /// </summary>
        /// <returns>All unlocked events</returns>
        public virtual List<Event> GetNewEvents()
        {
            // Runs Validate with reload on mismatch before reading, so this call may trigger a
            // full cache reload.
            var work = GetPersistentUnitOfWork();

            using (continuousDatabaseConnection == null ? work : null)
            {
                Validate(work);
            }

            // Returns every cached event with no filter applied.
            return eventCache.GetAll().ToList();
        }

        /// <summary>
        /// Get single event by relative path.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>Event with given path, null if non existing</returns>
        public Event GetByPath(string relativePath)
        {
            // Null maps to "" as in the keystore; when several events share a path, a single one
            // of them is returned.
            if (eventCache.TryGet(relativePath ?? "", PATH_KEYSTORE_NAME, out Event e))
            {
                return e;
            }
            return null;
        }

        /// <summary>
        /// Get all events with respecting given relative path.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>List of events</returns>
        public List<Event> GetAllByPath(string relativePath)
        {
            // Exact Path match across every sync type and event type.
            return eventCache.GetAllFromKey(relativePath ?? "", PATH_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// Get all events with respecting given path key.
        /// </summary>
        /// <param name="pathKey"></param>
        /// <returns>List of events</returns>
        public List<Event> GetAllByPathKey(string pathKey)
        {
            // Exact PathKey match through its own keystore.
            return eventCache.GetAllFromKey(pathKey ?? "", PATH_KEY_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// Get all events with respecting given relative paths.
        /// </summary>
        /// <param name="paths"></param>
        /// <returns>List of events</returns>
        public List<Event> GetAllByPaths(List<string> paths)
        {
            var events = new List<Event>();

            // Results are concatenated per path, so a path listed twice yields its events twice.
            foreach (var path in paths)
            {
                events.AddRange(GetAllByPath(path));
            }

            return events;
        }

        /// <summary>
        /// Get all events with respecting given path keys.
        /// </summary>
        /// <param name="pathKeys"></param>
        /// <returns>List of events</returns>
        public List<Event> GetAllByPathKeys(List<string> pathKeys)
        {
            var events = new List<Event>();

            // Same concatenation per path key; duplicate keys give duplicate events.
            foreach (var pathkey in pathKeys)
            {
                events.AddRange(GetAllByPathKey(pathkey));
            }

            return events;
        }

        /// <summary>
        /// Builds new events from client infos, skipping any whose PathKey appears in ignoreEvents
        /// with the same sync type, and adds them in one commit. The pair's own key is not used;
        /// the value's PathKey selects the ignore entry. An info that is not IClientEventInfo
        /// aborts the whole batch before anything is written.
        /// </summary>
        public List<Event> Create(IEnumerable<KeyValuePair<string, IEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents)
        {
            lock (writeLock)
            {
                IEventInfo currentEventInfo = null;
                var eventsToCreate = new List<Event>();
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        foreach (var pair in eventInfoToCreate)
                        {
                            var key = pair.Value.PathKey;
                            currentEventInfo = pair.Value;

                            // Only client infos carry the sync type and status this method needs;
                            // a server info throws, and the outer catch turns it into
                            // EventSaveExceptions.
                            if (!(currentEventInfo is IClientEventInfo))
                            {
                                throw new InvalidCastException("Used IServerEventInfo instead of IClientEventInfo");
                            }

                            var clientInfo = currentEventInfo as IClientEventInfo;

                            // Creates the event when its PathKey is absent from ignoreEvents, or
                            // when the ignored event at that key has a different sync type; an
                            // ignored event only suppresses infos of its own sync type.
                            if (!ignoreEvents.ContainsKey(key) || clientInfo.SyncType != ignoreEvents[key].GetSyncType())
                            {
                                // Changes the caller's info object to ToSync before the Event is
                                // built from it.
                                clientInfo.SyncStatus = SyncStatus.ToSync;
                                var dbEvent = new Event(clientInfo);

                                eventsToCreate.Add(dbEvent);
                            }
                        }

                        try
                        {
                            work.Events.AddRange(eventsToCreate);
                        }
                        catch (Exception)
                        {
                            CachedClientReplicaEvents.log?.Error("Failed to create events [EVENT] should fulll sync");
                            // Rethrown to the outer catch, which wraps it as EventSaveExceptions.
                            throw;
                        }

                        // The cache is filled only if the commit changed rows; the built list is
                        // returned either way.
                        if (work.Complete() > 0)
                        {
                            eventCache.SetRange(eventsToCreate);
                            eventCache.SaveChanges();
                        }

                        return eventsToCreate;
                    }
                    catch (Exception)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not createAndExclude a range of events");
                        // Names the last info read by the loop; if the loop itself failed, that is
                        // the info that caused it.
                        string currentEvent = currentEventInfo != null ? $" current event is {currentEventInfo.ToString()}" : "";
                        throw new EventSaveExceptions("Failed to createAndExclude a range of events, these nodes cannot be synced " + currentEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Update a Event with
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <param name="dbEvent"></param>
        private static void UpdateEvent(IClientEventInfo clientInfo, Event dbEvent)
        {
            // Forces the status to ToSync and copies event type, direction and sync type as text;
            // a low-priority info leaves an existing high-priority flag set.
            dbEvent.SyncStatus = "ToSync";
            dbEvent.EventType = clientInfo.EventType.ToString();
            dbEvent.SyncDirection = clientInfo.SyncDirection.ToString();
            dbEvent.SyncType = clientInfo.SyncType.ToString();

            if (clientInfo.HighPriority)
            {
                dbEvent.IsHighPriority = true;
            }
        }

        /// <summary>
        /// Get all events from database in a List form.
        /// </summary>
        /// <returns>List of events</returns>
        public List<Event> GetAll()
        {
            // Read from the cache, not the database.
            return eventCache.GetAll().ToList();
        }

        /// <summary>
        /// Get the amount of events that exist in local repository
        /// </summary>
        public int Count()
        {
            // The cache count, which Validate compares with the database count.
            return eventCache.Count;
        }

        /// <summary>
        /// Get the amount of events that exist in local repository, matching configured filter
        /// </summary>
        public int Count(Expression<Func<Event, bool>> predicate)
        {
            // The expression is compiled and run in memory over the cached objects rather than
            // translated into a database query.
            var filterFunc = predicate.Compile();
            return eventCache.Objects.Count(filterFunc);
        }

        public void Reset()
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // The repository resets the table, and the cached events are then changed
                        // in memory to match: high priority cleared and status set to ToSync.
                        work.Events.Reset();

                        work.Complete();

                        var events = eventCache.GetAll().ToList();

                        foreach (var e in events)
                        {
                            e.IsHighPriority = false;
                            e.SetSyncStatus(SyncStatus.ToSync);
                        }

                        eventCache.UpdateRange(events);

                        // Compares counts afterward and reloads the cache on mismatch.
                        Validate(work);
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("Could not reset, some event might be invalid", e);
                        throw new EventUpdateExceptions("Failed to Reset a range of events, some event might be invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Collapses several database events sharing pEvent's Path into one survivor chosen by
        /// event type, marks the survivor ToSync, and deletes the rest from both the database and
        /// the cache.
        /// </summary>
        public bool NormalizeExistingPathEvents(Event pEvent)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Matches the exact Path across every sync type, reading from the database
                        // rather than the cache.
                        var events = work.Events.Find((e) => e.Path == pEvent.Path).ToList();

                        // Zero or one event needs no normalizing.
                        if (events.Count < 2)
                        {
                            return true;
                        }

                        //default to the last event
                        Event lastEvent = events.Last();

                        // Last positions of delete and move events, -1 when absent; these outrank
                        // every other event type.
                        var index_lastDeleted = events.FindLastIndex((e) => { return e.GetEventType() == EventType.RecycleOrDelete; });
                        var index_lastMoved = events.FindLastIndex((e) => { return e.GetEventType() == EventType.Moved; });

                        //if there wasnt any filwe deleted or moved we still want to check the last file touched
                        if (index_lastDeleted == -1 && index_lastMoved == -1)
                        {
                            // With neither a delete nor a move, the survivor is the last
                            // NewOrModified, else the last Changed, else the last event; e.g.
                            // types [Changed, NewOrModified, Changed] keep index 1.
                            var index_lastNewOrModified = events.FindLastIndex((e) => { return e.GetEventType() == EventType.NewOrModified; });
                            var index_lastChanged = events.FindLastIndex((e) => { return e.GetEventType() == EventType.Changed; });

                            if (index_lastNewOrModified != -1)
                            {
                                if (index_lastNewOrModified < events.Count)
                                {
                                    lastEvent = events[index_lastNewOrModified];
                                }
                            }
                            else if (index_lastChanged != -1 && index_lastChanged < events.Count)
                            {
                                lastEvent = events[index_lastChanged];
                            }
                        }

                        // A delete later than the last move wins: [NewOrModified, Moved,
                        // RecycleOrDelete] keeps index 2, while [RecycleOrDelete, Moved] keeps the
                        // move at index 1. When both indexes are -1 neither branch applies and the
                        // earlier choice stands.
                        if (index_lastDeleted > index_lastMoved)
                        {
                            if (index_lastDeleted < events.Count)
                            {
                                lastEvent = events[index_lastDeleted];
                            }
                        }
                        else if (index_lastMoved != -1 && index_lastMoved < events.Count)
                        {
                            lastEvent = events[index_lastMoved];
                        }

                        if (lastEvent != null)
                        {
                            // Removing the survivor leaves the list holding exactly the rows to
                            // delete.
                            events.Remove(lastEvent);
                        }

                        work.Events.RemoveRange(events);

                        lastEvent.SetSyncStatus(SyncStatus.ToSync);

                        work.Events.Update(lastEvent);

                        // One commit covers both the deletes and the survivor's update.
                        work.Complete();

                        // The cache drops the losers and re-sets the survivor so its ToSync status
                        // is cached too.
                        eventCache.RemoveRange(events);

                        eventCache.Set(lastEvent);

                        eventCache.SaveChanges();

                        // A count mismatch here reloads only if duplicate rows were pruned.
                        Validate(work, false);

                        return true;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error("could not normalize, some event might be invalid", e);
                        throw new EventUpdateExceptions("Failed to Normalize a range of events, some events might be invalid");
                    }
                }
            }
        }

        public List<Event> GetEventByStatusAndDirection(IEventInfo info)
        {
            // Events from a non-client info have no status or direction to match, so an empty list
            // comes back.
            if (info is IClientEventInfo)
            {
                var clientEventInfo = info as IClientEventInfo;

                // Key is status text then direction text, matching the status-and-direction
                // keystore.
                return eventCache.GetAllFromKey($"{clientEventInfo.SyncStatus.ToString()}{clientEventInfo.SyncDirection.ToString()}", STATUS_AND_DIRECTION_KEYSTORE_NAME).ToList();
            }
            return new List<Event>();
        }

        public List<Event> GetEventByStatusAndDirectionWithPrio(IEventInfo info)
        {
            if (info is IClientEventInfo)
            {
                var clientEventInfo = info as IClientEventInfo;

                // Adds "True" or "False" for priority, matching the status-direction-priority
                // keystore.
                return eventCache.GetAllFromKey($"{clientEventInfo.SyncStatus.ToString()}{clientEventInfo.SyncDirection.ToString()}{clientEventInfo.HighPriority.ToString()}", STATUS_AND_DIRECTION_PRIO_KEYSTORE_NAME).ToList();
            }
            return new List<Event>();
        }

        /// <summary>
        /// Removes database rows that share SyncType and Path, keeping the first of each group as
        /// GetAll returns them; e.g. three rows with the same path and type lose two. Returns the
        /// commit's row count, or 0 when no duplicates exist and nothing is committed.
        /// </summary>
        private int ClearDuplicates(IClientUnitOfWork work)
        {
            int rows = 0;

            var eventsToDelete = new List<Event>();

            // Grouping runs in memory over every event row.
            var duplicateEvents = work.Events.GetAll().GroupBy((e) => new { e.SyncType, e.Path }).Where(r => r.Count() > 1).ToList();

            foreach (var events in duplicateEvents)
            {
                //Keep the first one of each group
                eventsToDelete.AddRange(events.Skip(1));
            }

            log?.Debug($"Found {eventsToDelete.Count()} duplicates");

            if (eventsToDelete.Count() > 0)
            {
                work.Events.RemoveRange(eventsToDelete);

                rows = work.Complete();

                log?.Debug($"Removed {rows} rows");
            }

            return rows;
        }

        /// <summary>
        /// Creates and inserts a range of event information into the database, and create a event if a certain
        /// event info does not exist in the database.
        /// </summary>
        /// <returns></returns>
        public List<Event> Create(List<IClientEventInfo> eventInfoList, bool pUpdateIfExists)
        {
            lock (writeLock)
            {
                try
                {
                    var work = GetPersistentUnitOfWork();

                    using (continuousDatabaseConnection == null ? work : null)
                    {
                        // Same single-commit batch as the IEventInfo list overload, typed for
                        // client infos; a non-empty result is cached.
                        var events = work.Events.Create(eventInfoList, pUpdateIfExists);

                        work.Complete();

                        if (events.Count > 0)
                        {
                            eventCache.SetRange(events);
                            eventCache.SaveChanges();
                        }

                        return events;
                    }
                }
                catch (Exception)
                {
                    CachedClientReplicaEvents.log.Error("Could not add a range of events");
                    throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
                }
            }
        }

        /// <summary>
        /// Creates and inserts a range of event information into the database,
        /// and create a event if a certain one does not exist in the database.
        /// </summary>
        /// <param name="eventInfoToCreate"></param>
        /// <param name="ignoreEvents"></param>
        /// <returns></returns>
        public List<Event> Create(IEnumerable<KeyValuePair<string, IClientEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents)
        {
            lock (writeLock)
            {
                IEventInfo currentEventInfo = null;
                var eventsToCreate = new List<Event>();
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null? work : null)
                {
                    try
                    {
                        // Same ignore rule as the IEventInfo pair overload, with the same change
                        // of each kept info to ToSync.
                        foreach (var pair in eventInfoToCreate)
                        {
                            var key = pair.Value.PathKey;
                            var clientInfo = pair.Value;

                            if (!ignoreEvents.ContainsKey(key) || clientInfo.SyncType != ignoreEvents[key].GetSyncType())
                            {
                                clientInfo.SyncStatus = SyncStatus.ToSync;
                                var dbEvent = new Event(clientInfo);

                                eventsToCreate.Add(dbEvent);
                            }
                        }

                        try
                        {
                            // Chunk size handed to ChunkList; each chunk gets its own commit, so a
                            // failure in a later chunk leaves earlier chunks in both database and
                            // cache.
                            int tooBig = 10000;

                            foreach (var data in eventsToCreate.ChunkList(tooBig))
                            {
                                work.Events.AddRange(data);
                                work.Complete();

                                // Each chunk is cached right after its commit, without checking
                                // the commit's row count.
                                if (data.Count > 0)
                                {
                                    eventCache.SetRange(data);
                                    eventCache.SaveChanges();
                                }
                            }

                        }
                        catch (Exception)
                        {
                            CachedClientReplicaEvents.log.Error("Failed to create events [EVENT] should fulll sync");
                            throw;
                        }

                        // Returns every built event, including those in chunks after a failure
                        // only when no failure occurred.
                        return eventsToCreate;
                    }
                    catch (Exception)
                    {
                        CachedClientReplicaEvents.log.Error("Could not createAndExclude a range of events");
                        string currentEvent = currentEventInfo != null ? $" current event is {currentEventInfo.ToString()}" : "";
                        throw new EventSaveExceptions("Failed to createAndExclude a range of events, these nodes cannot be synced " + currentEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Compares database and cache counts; on a mismatch it logs, prunes duplicate
        /// Path-plus-SyncType rows, and reloads through Load(0) when rows were pruned or
        /// pReloadOnError is true.
        /// </summary>
        protected void Validate(IClientUnitOfWork work, bool pReloadOnError = true)
        {
            var workCount = work.Events.Count();
            var cacheCount = this.eventCache.Count;

            if (workCount != cacheCount)
            {
                CachedClientReplicaEvents.log?.Warn($"EventCache validation failed: DB count = {workCount} Cache count = {cacheCount}");
                CachedClientReplicaEvents.log?.Info("Checking for 'duplicate' events with same Path + SyncType (shouldn't exist). Can also happen if a database error occurred.");

                // Pruning commits on the same unit of work, so with a continuous connection open
                // it commits there too.
                int numCleared = ClearDuplicates(work);

                if (numCleared > 0 || pReloadOnError) {

                    CachedClientReplicaEvents.log?.Info("Reloading cache to attempt to resolve..");
                    // A single load attempt; if it fails, the load is marked failed and Loaded
                    // reports the exception.
                    this.Load(0);
                }
            }
        }

        /// <summary>
        /// Deletes a list of events by their path and syncstatus
        /// </summary>
        /// <param name="pRelativePath"></param>
        /// <param name="pSyncStatus"></param>
        /// <returns>List of deleted events</returns>
        public List<Event> Delete(string pRelativePath, SyncStatus pSyncStatus)
        {
            lock (writeLock)
            {
                var work = GetPersistentUnitOfWork();

                using (continuousDatabaseConnection == null ? work : null)
                {
                    try
                    {
                        // Rows are fetched first; an empty result skips the delete and returns the
                        // empty list.
                        var eventsToDelete = work.Events.GetByPathAndSyncStatus(pRelativePath, pSyncStatus);

                        if (eventsToDelete.Any())
                        {
                            work.Events.RemoveRange(eventsToDelete);

                            if (work.Complete() > 0)
                            {
                                // Key is path plus status text, the path-and-status keystore
                                // format, e.g. "docs/a.txtToSync".
                                var removedFromCache = eventCache.RemoveAllForAltKey(pRelativePath + pSyncStatus, PATH_AND_SYNCSTATUS_KEYSTORE_NAME);

                                if (eventsToDelete.Count != removedFromCache.Count)
                                {
                                    throw new EvenDbAndCacheMightMeIncorrectExceptions($"Deleted {eventsToDelete.Count} from DB but deleted {removedFromCache.Count} from cache");
                                }
                            }
                        }

                        return eventsToDelete;
                    }
                    catch (Exception e)
                    {
                        CachedClientReplicaEvents.log?.Error($"Could not delete by RelativePath {pRelativePath} and SyncStatus {pSyncStatus}, some event evens might be invalid", e);
                        throw new EventUpdateExceptions($"Could not delete by RelativePath {pRelativePath} and SyncStatus {pSyncStatus}, some event evens might be invalid");
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // The finalizer has nothing left to do after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true the cache is disposed and the reference dropped; from the finalizer
        /// only the disposed flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Goes through the locked getter, so it waits for a running Load to finish.
                eventCache?.Dispose();
                _eventCache = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Passes false so the finalizer leaves the managed cache alone.
        /// </summary>
        ~CachedClientReplicaEvents()
        {
            Dispose(false);
        }
    }
}
