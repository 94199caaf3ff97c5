/*
 * Keeps sync index entries in an in-memory cache identified by relative path, with extra keystores
 * that group entries by reason, solution, type and combinations of these. AddError(s) and
 * SaveToDo(s) turn IndexData into entries with a fixed reason and solution. The Get methods find
 * entries by building the same key strings that the keystores compute from each entry. The update
 * and Remove methods fetch through those Get methods, then write back or remove by path and call
 * SaveChanges. Every changing method logs a failure and returns false instead of passing the
 * exception on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Data.Connection;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.Shared.Index;
using Logging;
using Logging.Targets;
using Messaging.Replica.Model;
using Sync.Utilities;

namespace SyncLib.Index
{
    public class MemoryIndexInfo : IIndexInfo
    {
        /// <summary>
        /// Starts true, and nothing in this class changes it, because there is nothing to load.
        /// </summary>
        public bool Loaded { get; private set; } = true;

        /// <summary>
        /// The only store for entries. It is created by SetupCache in the constructor, and every
        /// other method depends on that.
        /// </summary>
        private BraberiaCache<string, global::SyncLib.DB.Models.Index> indexCache;
        private static readonly string PATH_KEYSTORE_NAME = "Path";
        private static readonly string REASON_KEYSTORE_NAME = "Reason";
        private static readonly string SOLUTION_KEYSTORE_NAME = "solution";
        private static readonly string INDEX_KEYSTORE_NAME = "Index";
        private static readonly string ERROR_INDEX_KEYSTORE_NAME = "ErrorIndex";
        private static readonly string ERROR_SOLUTION_KEYSTORE_NAME = "ErrorSolution";
        private static readonly string ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME = "ErrorIndexAndSolution";
        private static readonly string ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME = "ErrorUnresolvedAndNotIfnored";
        private static readonly string SAVED_INDEX_KEYSTORE_NAME = "SavedIndex";

        private readonly ILog log = LogManager.GetClassLogger(typeof(MemoryIndexInfo));
        private readonly List<DB.Models.Index> data = new List<global::SyncLib.DB.Models.Index>();

        public MemoryIndexInfo()
        {
            SetupCache();
        }

        private void SetupCache()
        {
            // ReturnCopies is set, so the update methods below do not rely on fetched entries
            // being live. They write their changes back with SetRange.
            var cacheDesc = new BraberiaCacheDesc()
            {
                ReturnCopies = true,
                SaveChangedExplicit = false
            };
            indexCache = new BraberiaCache<string, DB.Models.Index>(cacheDesc);
            // Entries are identified by RelativePath, and the Remove methods pass paths back as
            // keys. An error entry and a to-do entry for the same path share this key.
            indexCache.SetDefaultKeyFunction((i) => i.RelativePath);
            indexCache.AddAltKeystore(PATH_KEYSTORE_NAME, (k, i) => i.RelativePath ?? "");
            indexCache.AddAltKeystore(REASON_KEYSTORE_NAME, (k, i) => i.IndexReason.ToString() ?? "");
            indexCache.AddAltKeystore(SOLUTION_KEYSTORE_NAME, (k, i) => i.IndexSolution.ToString() ?? "");
            indexCache.AddAltKeystore(INDEX_KEYSTORE_NAME, (k, i) => i.IndexType.ToString() ?? "");
            // These composite keys are built by string concatenation, and the Get methods must
            // build exactly the same string; for example, ERROR with type File gives "ERRORFile".
            // The prefix is the entry's own reason, so to-do entries are not filed under ERROR.
            indexCache.AddAltKeystore(ERROR_INDEX_KEYSTORE_NAME, (k, i) => String.Format("{0}{1}",i.IndexReason.ToString(), i.IndexType));
            indexCache.AddAltKeystore(ERROR_SOLUTION_KEYSTORE_NAME, (k, i) => String.Format("{0}{1}", i.IndexReason.ToString(), i.IndexSolution));
            indexCache.AddAltKeystore(ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME, (k, i) => i.IndexReason.ToString() + (i.IndexSolution != IndexSolution.IGNORE && i.IndexSolution != IndexSolution.RESOLVED).ToString());
            // The order is reason, then type, then solution. GetErrorsByIndexTypeAndSolution
            // concatenates its key in this same order.
            indexCache.AddAltKeystore(ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME, (k, i) => String.Format("{0}{1}{2}", i.IndexReason.ToString(), i.IndexType, i.IndexSolution));
            // As with the error keys, the prefix is the entry's own reason, so only INDEX entries
            // match a saved lookup.
            indexCache.AddAltKeystore(SAVED_INDEX_KEYSTORE_NAME, (k, i) => String.Format("{0}{1}",i.IndexReason.ToString(), i.IndexType));
        }

        /// <summary>
        /// Has no work to do, because the cache is built in the constructor.
        /// </summary>
        public void LoadIntoCache()
        {
        }

        /// <summary>
        /// No connection is used, so this and CloseContinuousDatabaseConnection only report
        /// success.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            return true;
        }
        public bool CloseContinuousDatabaseConnection()
        {
            return true;
        }
        /// <summary>
        /// This method is used for adding index errors to index. Only index errors should be added using this method.
        /// This is because of setting right colum values for errors.
        /// </summary>
        /// <param name="error"></param>
        public bool AddError(IndexData error)
        {
            try
            {
                // Error entries always get reason ERROR and solution UNRESOLVED, which places them
                // under "ERRORTrue" in the unresolved keystore. EventType is stored as its string
                // name.
                var toAdd = new DB.Models.Index()
                {
                    RelativePath = error.RelativePath,
                    ParentPath = error.Parent,
                    IndexType = error.IndexType,
                    IndexReason = IndexReason.ERROR,
                    IndexSolution = IndexSolution.UNRESOLVED,
                    NodeType = error.NodeType,
                    EventType = error.EventType.ToString()
                };
                // Set stores the entry and SaveChanges commits it. Both run inside the try, so a
                // failure in either returns false.
                indexCache.Set(toAdd);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// This method is used for adding index errors to index. Only index errors should be added using this method.
        /// This is because of setting right colum values for errors.
        /// </summary>
        /// <param name="errors"></param>
        public bool AddErrors(List<IndexData> errors)
        {
            try
            {
                // All entries are built first and then stored with a single SetRange and a single
                // SaveChanges. An empty list still commits and returns true. A null list throws in
                // ForEach and returns false.
                var toAdd = new List<DB.Models.Index>();
                errors.ForEach(e =>
                {
                    toAdd.Add(new DB.Models.Index()
                    {
                        RelativePath = e.RelativePath,
                        ParentPath = e.Parent,
                        IndexType = e.IndexType,
                        IndexReason = IndexReason.ERROR,
                        IndexSolution = IndexSolution.UNRESOLVED,
                        NodeType = e.NodeType,
                        EventType = e.EventType.ToString()
                    });
                });
                indexCache.SetRange(toAdd);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// This method is used for saving index data to the to do table. Only index saves should be added using this method.
        /// This is because of setting right colum values.
        /// </summary>
        /// <param name="save"></param>
        public bool SaveToDo(IndexData save)
        {
            try
            {
                var toAdd = new DB.Models.Index()
                {
                    RelativePath = save.RelativePath,
                    ParentPath = save.Parent,
                    IndexType = save.IndexType,
                    IndexReason = IndexReason.INDEX,
                    IndexSolution = IndexSolution.TODO,
                    NodeType = save.NodeType,
                    EventType = save.EventType.ToString()
                };
                indexCache.Set(toAdd);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        /// <summary>
        /// This method is used for saving index data to the to do table. Only index saves should be added using this method.
        /// This is because of setting right colum values.
        /// </summary>
        /// <param name="saves"></param>
        public bool SaveToDos(List<IndexData> saves)
        {
            try
            {
                // Built the same way as AddErrors: one SetRange and one commit for the whole
                // batch, true for an empty list, and false for a null list.
                var toAdd = new List<DB.Models.Index>();
                saves.ForEach(e =>
                {
                    toAdd.Add(new DB.Models.Index()
                    {
                        RelativePath = e.RelativePath,
                        ParentPath = e.Parent,
                        IndexType = e.IndexType,
                        IndexReason = IndexReason.INDEX,
                        IndexSolution = IndexSolution.TODO,
                        NodeType = e.NodeType,
                        EventType = e.EventType.ToString()
                    });
                });
                indexCache.SetRange(toAdd);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }

        public int Count()
        {
            // Counts the cache's Objects collection directly rather than going through a keystore.
            return indexCache.Objects.Count();
        }
        public IEnumerable<DB.Models.Index> GetAll()
        {
            // Returned as is, without ToList. SetSolutionForAll takes its own list before changing
            // anything.
            return indexCache.GetAll();
        }
        public IEnumerable<DB.Models.Index> GetAllBySolution(IndexSolution solution)
        {
            // ToList takes the matches before any caller changes the cache. Because of this, the
            // Remove methods do not enumerate a keystore while removing from it.
            return indexCache.GetAllFromKey<string>(solution.ToString(), SOLUTION_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetAllByIndexType(IndexType indexType)
        {
            return indexCache.GetAllFromKey<string>(indexType.ToString(), INDEX_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetAllByReason(IndexReason reason)
        {
            return indexCache.GetAllFromKey<string>(reason.ToString(), REASON_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetErrorsBySolution(IndexSolution solution)
        {
            // The key is ERROR followed by the solution name, for example IndexSolution.UNRESOLVED
            // gives "ERRORUNRESOLVED", matching the ERROR_SOLUTION keystore.
            return indexCache.GetAllFromKey<string>(IndexReason.ERROR.ToString() + solution.ToString(), ERROR_SOLUTION_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetErrorsByIndexType(IndexType indexType)
        {
            // The key is ERROR followed by the type name. Entries with reason INDEX produce a
            // different prefix and are never returned.
            return indexCache.GetAllFromKey<string>(IndexReason.ERROR.ToString() + indexType.ToString(), ERROR_INDEX_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution)
        {
            return indexCache.GetAllFromKey<string>(IndexReason.ERROR.ToString() + indexType.ToString() + solution.ToString(), ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetUnresolvedAndNotIgnoredErrors()
        {
            // bool.ToString gives "True", so the key is "ERRORTrue": errors whose solution is
            // neither IGNORE nor RESOLVED.
            return indexCache.GetAllFromKey<string>(IndexReason.ERROR.ToString() + true.ToString(), ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME).ToList();
        }
        public IEnumerable<DB.Models.Index> GetSavedByIndexType(IndexType indexType)
        {
            // The key is INDEX followed by the type, so only entries added through SaveToDo or
            // SaveToDos match.
            return indexCache.GetAllFromKey<string>(IndexReason.INDEX.ToString() + indexType.ToString(), SAVED_INDEX_KEYSTORE_NAME).ToList();
        }

        public bool SetSolutionForAll(IndexSolution solution)
        {
            try
            {
                // Every entry, errors and to-dos alike, gets the new solution. The changed list is
                // then written back so the solution-based keystores see the change.
                var all = GetAll().ToList();
                all.ForEach(i =>
                {
                    i.IndexSolution = solution;
                });
                indexCache.SetRange(all.ToList());
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Update all solutions index error failed", e);
                return false;
            }
        }
        public bool UpdateAllSolutions(IndexSolution from, IndexSolution to)
        {
            try
            {
                var toUpdate = GetAllBySolution(from).ToList();
                toUpdate.ForEach(i =>
                {
                    i.IndexSolution = to;
                });
                indexCache.SetRange(toUpdate.ToList());
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Update all solutions index error failed", e);
                return false;
            }
        }
        public bool Clear()
        {
            try
            {
                // Empties the cache, then commits. Any failure returns false.
                indexCache.Clear();
                indexCache.SaveChanges();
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
                // Each Remove method works the same way. It fetches matches through the matching
                // Get method, maps them to RelativePath, and removes them by that default key
                // before committing. No matches still commits and returns true.
                var toRemove = GetAllByIndexType(indexType);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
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
                // Removes by reason, so ERROR removes every error entry whatever its solution.
                var toRemove = GetAllByReason(reason);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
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
                // Matches on solution alone, so it removes both error entries and to-do entries.
                var toRemove = GetAllBySolution(solution);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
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
                // Only entries with reason ERROR and the given type are removed. To-do entries of
                // the same type stay.
                var toRemove = GetErrorsByIndexType(indexType);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }
        public bool RemoveErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution)
        {
            try
            {
                var toRemove = GetErrorsByIndexTypeAndSolution(indexType, solution);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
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
                // The ERROR-plus-solution key limits removal to error entries.
                var toRemove = GetErrorsBySolution(solution);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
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
                // Only entries with reason INDEX and the given type are removed. Errors of that
                // type stay.
                var toRemove = GetSavedByIndexType(indexType);
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }
        public bool RemovetUnresolvedAndNotIgnoredErrors()
        {
            try
            {
                // Removes errors still under "ERRORTrue". Ignored and resolved errors remain.
                var toRemove = GetUnresolvedAndNotIgnoredErrors();
                indexCache.RemoveRange(toRemove.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding index error failed", e);
                return false;
            }
        }
    }
}
