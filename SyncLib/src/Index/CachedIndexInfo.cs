using Logging;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using SyncLib.Shared.Index;
using Sync.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SyncLib.Index
{
    /// <summary>
    /// Keeps index entries in the database and mirrors them in an in-memory cache; every write goes
    /// to the database first and touches the cache only when the commit reports changed rows.
    /// </summary>
    public abstract class CachedIndexInfo : IIndexInfo
    {
        /// <summary>
        /// Each call should return a fresh unit of work, because callers dispose it unless a
        /// continuous connection is open.
        /// </summary>
        protected abstract IBaseUnitOfWork GetUnitOfWork();

        /// <summary>
        /// Only LoadIntoCache sets this, and nothing in this class sets it back to false, so Clear
        /// leaves it true.
        /// </summary>
        public bool Loaded { get; private set; }

        /// <summary>
        /// Open, Close and GetPersistentUnitOfWork take this lock whenever they touch
        /// continuousDatabaseConnection.
        /// </summary>
        private readonly object unitOfWorkLockObject = new object();

        /// <summary>
        /// While set, every operation reuses this unit of work and none of them dispose it; only
        /// CloseContinuousDatabaseConnection does.
        /// </summary>
        private IBaseUnitOfWork continuousDatabaseConnection = null;

        /// <summary>
        /// The default key is the relative path, and the named keystores below give lookups by
        /// other fields.
        /// </summary>
        private BraberiaCache<string, DB.Models.Index> indexCache;

        /// <summary>
        /// Each name is used once to register a keystore in SetupCache and again by the lookup
        /// methods, so a registration and its lookups must use the same constant.
        /// </summary>
        private static readonly string PATH_KEYSTORE_NAME = "Path";
        private static readonly string REASON_KEYSTORE_NAME = "Reason";
        private static readonly string SOLUTION_KEYSTORE_NAME = "solution";
        private static readonly string INDEX_KEYSTORE_NAME = "Index";

        /// <summary>
        /// These keystores hold composite string keys, so their lookups must build the same string
        /// from enum names.
        /// </summary>
        private static readonly string ERROR_INDEX_KEYSTORE_NAME = "ErrorIndex";
        private static readonly string ERROR_SOLUTION_KEYSTORE_NAME = "ErrorSolution";
        private static readonly string ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME = "ErrorIndexAndSolution";
        /// <summary>
        /// Only its use as a keystore name matters, and registration and lookup both read it from
        /// this constant.
        /// </summary>
        private static readonly string ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME = "ErrorUnresolvedAndNotIfnored";

        private static readonly string SAVED_INDEX_KEYSTORE_NAME = "SavedIndex";

        /// <summary>
        /// Every write method catches its exception and logs it here at Debug level, so callers see
        /// only a false return.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(CachedIndexInfo));

        /// <summary>
        /// The cache is built empty; nothing is read from the database until LoadIntoCache is
        /// called.
        /// </summary>
        public CachedIndexInfo()
        {
            SetupCache();
        }

        private void SetupCache()
        {
            // ReturnCopies means lookups hand back copies, so editing a returned entry changes
            // nothing until it is written back with Set or SetRange.
            indexCache = new BraberiaCache<string, DB.Models.Index>(new BraberiaCacheDesc
            {
                ReturnCopies = true,
                SaveChangedExplicit = false
            });

            // Entries are keyed by relative path, so a second entry with the same path replaces
            // the first in the cache.
            indexCache.SetDefaultKeyFunction(i => i.RelativePath);

            // Single-field keystores store the raw value, so their lookups pass the enum value
            // itself rather than a string.
            indexCache.AddAltKeystore(PATH_KEYSTORE_NAME, (k, i) => i.RelativePath);
            indexCache.AddAltKeystore(REASON_KEYSTORE_NAME, (k, i) => i.IndexReason);
            indexCache.AddAltKeystore(SOLUTION_KEYSTORE_NAME, (k, i) => i.IndexSolution);
            indexCache.AddAltKeystore(INDEX_KEYSTORE_NAME, (k, i) => i.IndexType);

            // Composite keys join the entry's own reason with the enum name, so the lookup methods
            // below must build the same string; for example, an ERROR of a type named FILE gives
            // "ERRORFILE".
            indexCache.AddAltKeystore(ERROR_INDEX_KEYSTORE_NAME, (k, i) => $"{i.IndexReason.ToString()}{i.IndexType.ToString()}");
            // An entry from AddError has reason ERROR and solution IGNORE, so it is stored here
            // under "ERRORIGNORE".
            indexCache.AddAltKeystore(ERROR_SOLUTION_KEYSTORE_NAME, (k, i) => $"{i.IndexReason.ToString()}{i.IndexSolution.ToString()}");
            // The key ends in "True" or "False"; GetUnresolvedAndNotIgnoredErrors looks up the
            // "True" form.
            indexCache.AddAltKeystore(ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME, (k, i) => $"{i.IndexReason.ToString()}{i.IndexSolution != IndexSolution.RESOLVED && i.IndexSolution != IndexSolution.IGNORE}");
            // The three parts appear in the order reason, type, solution; an AddError entry of a
            // type named FILE gets "ERRORFILEIGNORE".
            indexCache.AddAltKeystore(ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME, (k, i) => $"{i.IndexReason.ToString()}{i.IndexType.ToString()}{i.IndexSolution.ToString()}");

            // Entries of both reasons get a key here; ERROR entries also land in this keystore but
            // are only found under an "ERROR" prefix.
            indexCache.AddAltKeystore(SAVED_INDEX_KEYSTORE_NAME, (k, i) => $"{i.IndexReason.ToString()}{i.IndexType.ToString()}");
        }

        // Cache.

        public void LoadIntoCache()
        {
            // The using statement gets null while a continuous connection is open, so the shared
            // unit of work is not disposed here.
            var uof = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection == null ? uof : null)
            {
                // ToList reads the whole table before the unit of work can be disposed at the end
                // of the using block.
                var indexings = uof.Index.GetAll().ToList();
                // The cache is not cleared first, so entries already cached whose paths are not in
                // the table stay in it.
                indexCache.SetRange(indexings);
                indexCache.SaveChanges();

                // Set only after the load succeeds; if the load throws, this method propagates the
                // exception and Loaded stays unchanged.
                Loaded = true;
            }
        }

        // Persistence.

        private IBaseUnitOfWork GetPersistentUnitOfWork()
        {
            // The lock guards only the read of the shared field, so a connection closed right
            // after the check can still be returned.
            lock (unitOfWorkLockObject)
            {
                // When a continuous connection is open, it is returned as is, and the caller must
                // not dispose it.
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }
            // Called outside the lock, so building a fresh unit of work does not block Open or
            // Close.
            return GetUnitOfWork();
        }

        /// <summary>
        /// Returns true in all cases; from here on, every operation shares this unit of work until
        /// Close is called.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (unitOfWorkLockObject)
            {
                // Replaces any connection already open without disposing it.
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }

        /// <summary>
        /// With no connection open this does nothing and still returns true.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (unitOfWorkLockObject)
            {
                if (continuousDatabaseConnection != null)
                {
                    // The field is cleared after disposing, so later calls fall back to getting a
                    // fresh unit of work each time.
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }

        /// <summary>
        /// Errors are stored as IGNORE until some caller changes their solution.
        /// </summary>
        public bool AddError(IndexData error)
        {
            try
            {
                // The using statement below disposes this unit of work only when it is not the
                // shared continuous connection.
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // The variable name aside, this entry is added, not removed; with solution
                    // IGNORE, its unresolved-and-not-ignored key is "ERRORFalse", so
                    // GetUnresolvedAndNotIgnoredErrors does not return it.
                    var toRemove = new DB.Models.Index
                    {
                        RelativePath = error.RelativePath,
                        ParentPath = error.Parent,
                        IndexType = error.IndexType,
                        IndexReason = IndexReason.ERROR,
                        IndexSolution = IndexSolution.IGNORE,
                        NodeType = error.NodeType,
                        EventType = error.EventType.ToString()
                    };
                    // Only staged here; nothing is written until Complete, whose return value is
                    // the row count checked below.
                    uof.Index.Add(toRemove);

                    // The cache is updated only when exactly one row was written, so the cache
                    // never holds an entry the database rejected.
                    if (uof.Complete() == 1)
                    {
                        indexCache.Set(toRemove);
                        indexCache.SaveChanges();
                    }
                }
                // Returns true even when nothing was written; false only means an exception was
                // thrown and logged.
                return true;
            }
            catch (Exception e)
            {
                // The exception ends here, so the caller learns of the failure only through the
                // false return.
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Same as AddError for a whole list, with one commit for the batch.
        /// </summary>
        public bool AddErrors(List<IndexData> errors)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // Collects the new ERROR entries; despite its name, the list holds entries to
                    // add.
                    var toRemove = new List<DB.Models.Index>();
                    // A null list throws here, and the exception is caught and reported as false.
                    foreach (var error in errors)
                    {
                        toRemove.Add(new DB.Models.Index
                        {
                            RelativePath = error.RelativePath,
                            ParentPath = error.Parent,
                            IndexType = error.IndexType,
                            IndexReason = IndexReason.ERROR,
                            IndexSolution = IndexSolution.IGNORE,
                            NodeType = error.NodeType,
                            EventType = error.EventType.ToString()
                        });
                    }
                    // Every entry is staged before the single commit, so one failure throws out of
                    // the whole batch and no entry reaches the cache.
                    uof.Index.AddRange(toRemove);

                    // The whole batch goes into the cache if any row was written, even if the
                    // commit saved fewer rows than were sent.
                    if (uof.Complete() > 0)
                    {
                        indexCache.SetRange(toRemove);
                        indexCache.SaveChanges();
                    }
                }
                // If Complete returned zero, the cache was not touched, but true is still
                // returned.
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool SaveToDo(IndexData save)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toSave = new DB.Models.Index
                    {
                        RelativePath = save.RelativePath,
                        ParentPath = save.Parent,
                        IndexType = save.IndexType,
                        IndexReason = IndexReason.TODO,
                        IndexSolution = IndexSolution.NONE,
                        NodeType = save.NodeType,
                        EventType = save.EventType.ToString()
                    };
                    uof.Index.Add(toSave);
                    // As in AddError, the cache gets the entry only when the commit reports
                    // exactly one row.
                    if (uof.Complete() == 1)
                    {
                        indexCache.Set(toSave);
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // The log text is the same as for the error methods, so the log alone does not
                // tell which method failed.
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Batch form of SaveToDo with one commit; as in AddErrors, a null list throws and is
        /// returned as false.
        /// </summary>
        public bool SaveToDos(List<IndexData> saves)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toSave = new List<DB.Models.Index>();
                    foreach (var save in saves)
                    {
                        toSave.Add(new DB.Models.Index
                        {
                            RelativePath = save.RelativePath,
                            ParentPath = save.Parent,
                            IndexType = save.IndexType,
                            IndexReason = IndexReason.TODO,
                            IndexSolution = IndexSolution.NONE,
                            NodeType = save.NodeType,
                            EventType = save.EventType.ToString()
                        });
                    }
                    uof.Index.AddRange(toSave);

                    // As in AddErrors, any nonzero count puts the whole batch into the cache.
                    if (uof.Complete() > 0)
                    {
                        indexCache.SetRange(toSave);
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Counts the cache, not the database, so the result is zero until LoadIntoCache has run.
        /// </summary>
        public int Count()
        {
            // Counts the entries held by the cache at the moment of the call.
            return indexCache.Objects.Count();
        }

        public IEnumerable<DB.Models.Index> GetAll()
        {
            // Returns the cache result without ToList, unlike the filtered lookups below, so
            // callers that change the cache while iterating should copy it first.
            return indexCache.GetAll();
        }

        public IEnumerable<DB.Models.Index> GetAllBySolution(IndexSolution solution)
        {
            // ToList turns the result into a fixed snapshot, so the remove methods can iterate
            // over it while the cache changes.
            return indexCache.GetAllFromKey(solution, SOLUTION_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// Matches entries of both reasons, since the keystore holds only the index type.
        /// </summary>
        public IEnumerable<DB.Models.Index> GetAllByIndexType(IndexType indexType)
        {
            return indexCache.GetAllFromKey(indexType, INDEX_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetAllByReason(IndexReason reason)
        {
            return indexCache.GetAllFromKey(reason, REASON_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetErrorsBySolution(IndexSolution solution)
        {
            // The key is built the same way as in SetupCache; for IGNORE it is "ERRORIGNORE", the
            // key of every entry from AddError until its solution changes.
            return indexCache.GetAllFromKey($"{IndexReason.ERROR.ToString()}{solution.ToString()}", ERROR_SOLUTION_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetErrorsByIndexType(IndexType indexType)
        {
            return indexCache.GetAllFromKey($"{IndexReason.ERROR.ToString()}{indexType.ToString()}", ERROR_INDEX_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution)
        {
            // For a type named FILE and solution IGNORE the key is "ERRORFILEIGNORE".
            return indexCache.GetAllFromKey($"{IndexReason.ERROR.ToString()}{indexType.ToString()}{solution.ToString()}", ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetUnresolvedAndNotIgnoredErrors()
        {
            // true.ToString() gives "True", the same text the keystore lambda writes for a bool,
            // so the key is "ERRORTrue".
            return indexCache.GetAllFromKey($"{IndexReason.ERROR.ToString()}{true.ToString()}", ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetSavedByIndexType(IndexType indexType)
        {
            return indexCache.GetAllFromKey($"{IndexReason.TODO.ToString()}{indexType.ToString()}", SAVED_INDEX_KEYSTORE_NAME).ToList();
        }

        public bool SetSolutionForAll(IndexSolution solution)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // Works on copies from the cache, so the cache is unchanged until SetRange
                    // writes the updated entries back.
                    var idx = GetAll().ToList();
                    foreach (var i in idx)
                    {
                        i.IndexSolution = solution;
                    }
                    // The edited copies are handed to the unit of work as updates; the database is
                    // changed only at Complete.
                    uof.Index.UpdateRange(idx);
                    // If no row changed, the cache keeps the old solutions even though the copies
                    // were edited.
                    if (uof.Complete() > 0)
                    {
                        // The entries written back replace the cached ones by relative path, so
                        // the keystores see the new solution from here on.
                        indexCache.SetRange(idx.ToList());
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Update all solutions index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Only entries whose cached solution is "from" are changed; if from equals to, the rows
        /// are rewritten with the same value.
        /// </summary>
        public bool UpdateAllSolutions(IndexSolution from, IndexSolution to)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // Entries already holding the target solution are not matched by "from" and
                    // are left alone.
                    var idx = GetAllBySolution(from).ToList();
                    foreach (var i in idx)
                    {
                        i.IndexSolution = to;
                    }
                    // When nothing matches "from", an empty range is staged, and the cache is
                    // updated only if Complete reports rows.
                    uof.Index.UpdateRange(idx);
                    if (uof.Complete() > 0)
                    {
                        indexCache.SetRange(idx.ToList());
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Update all solutions index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Clears the table through the unit of work and, if rows were removed, the whole cache
        /// too.
        /// </summary>
        public bool Clear()
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // If the table was already empty, Complete returns zero and the cache is not
                    // cleared.
                    uof.Index.Clear();

                    if (uof.Complete() > 0)
                    {
                        // Loaded is not reset here, so it stays true even though the cache is now
                        // empty.
                        indexCache.Clear();
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemoveByIndexType(IndexType indexType)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // The entries are detached copies, so each must be attached to the unit of
                    // work before it can be removed.
                    var toRemove = GetAllByIndexType(indexType);
                    foreach (var remove in toRemove)
                    {
                        // The unit of work may already track an entry with this key from an
                        // earlier call on a continuous connection, so tracking is only tried when
                        // it is not.
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    // toRemove is a list from ToList, so iterating it again here and in the cache
                    // step below sees the same entries.
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // Removes by relative path, which is the cache key set in SetupCache.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemoveByReason(IndexReason reason)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetAllByReason(reason);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // Removes the cached entries for these paths; the cache is touched only
                        // when the commit reports rows.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemoveBySolution(IndexSolution solution)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetAllBySolution(solution);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // The cache is updated only after the database commit reports at least one
                        // removed row.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemoveErrorsByIndexType(IndexType indexType)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetErrorsByIndexType(indexType);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // Paths are the default cache key, so this removes the whole cached entry,
                        // not just its error keystore key.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Narrowest error removal: the entry's reason, type and solution must all match the
        /// composite key.
        /// </summary>
        public bool RemoveErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetErrorsByIndexTypeAndSolution(indexType, solution);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // Removal from the cache follows the same rule as the other removal
                        // methods: only when Complete reports rows.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemovetErrorsBySolution(IndexSolution solution)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetErrorsBySolution(solution);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // As in the other removal methods, the removed entries are dropped from
                        // the cache by relative path.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public bool RemoveSavedByIndexType(IndexType indexType)
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    var toRemove = GetSavedByIndexType(indexType);
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // After this succeeds, GetSavedByIndexType for this type returns an empty
                        // list.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// Removes errors whose solution is neither RESOLVED nor IGNORE.
        /// </summary>
        public bool RemovetUnresolvedAndNotIgnoredErrors()
        {
            try
            {
                var uof = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? uof : null)
                {
                    // Entries added by AddError keep solution IGNORE, so they are not removed here
                    // until their solution changes to something other than RESOLVED or IGNORE.
                    var toRemove = GetUnresolvedAndNotIgnoredErrors();
                    foreach (var remove in toRemove)
                    {
                        if (!uof.Index.IsTracked(remove))
                            uof.Index.TryTracking(remove);
                    }
                    uof.Index.RemoveRange(toRemove);

                    if (uof.Complete() > 0)
                    {
                        // Cache removal by relative path happens only when the commit reports
                        // rows, as elsewhere.
                        indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                        indexCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Logged and reported as false, like the failures of the other write methods.
                log.Debug("Adding index error failed", e);
                return false;
            }
        }
    }
}
