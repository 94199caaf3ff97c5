/*
 * Keeps index entries in an in-process cache rather than a database. It turns IndexData into
 * either error entries (reason Error, solution CauseNothing) or saved-change entries (reason
 * ChangesSaved, solution CauseChange). Entries are keyed by RelativePath, and SetupCache adds
 * string keystores whose keys join enum names, so each query rebuilds one such string and reads
 * one keystore. Every write is followed by SaveChanges, and each changing method catches any
 * exception, logs it at debug level and returns false. Removals first run the matching query, then
 * remove the entries found by their RelativePath.
 */
using SyncLib.DB.Models;
using SyncLib.Shared.Index;
using Sync.Utilities;
using System.Collections.Generic;
using System.Linq;
using DBIndex = SyncLib.DB.Models.Index;
using Logging;
using System;
using SyncLib.DB;

namespace SyncLib.Index
{
    public class MemoryIndexInfo : IIndexInfo
    {
        /// <summary>
        /// Starts true and is never changed in this class, since entries exist only in memory.
        /// </summary>
        public bool Loaded { get; private set; } = true;

        private static readonly string PATH_KEYSTORE_NAME = "Path";
        private static readonly string REASON_KEYSTORE_NAME = "Reason";
        private static readonly string SOLUTION_KEYSTORE_NAME = "solution";
        private static readonly string INDEX_KEYSTORE_NAME = "Index";
        private static readonly string ERROR_INDEX_KEYSTORE_NAME = "ErrorIndex";
        private static readonly string ERROR_SOLUTION_KEYSTORE_NAME = "ErrorSolution";
        private static readonly string ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME = "ErrorIndexAndSolution";
        private static readonly string ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME = "ErrorUnresolvedAndNotIfnored";
        private static readonly string SAVED_INDEX_KEYSTORE_NAME = "SavedIndex";

        /// <summary>
        /// Created by SetupCache in the constructor; every other member reads or writes through it.
        /// </summary>
        private BraberiaCache<string, DBIndex> indexCache = null;
        private readonly ILog log = LogManager.GetClassLogger(typeof(MemoryIndexInfo));
        private readonly List<DBIndex> data = new List<DBIndex>();

        public MemoryIndexInfo()
        {
            SetupCache();
        }

        /// <summary>
        /// Each keystore lambda computes a key from an entry's fields, and the getters must build
        /// their lookup string from the same parts in the same order. For example, an Error entry
        /// with solution Ignore gets the ErrorSolution key "ErrorIgnore", which
        /// GetErrorsBySolution(Ignore) rebuilds as "Error" + "Ignore".
        /// </summary>
        private void SetupCache()
        {
            indexCache = new BraberiaCache<string, DBIndex>(new BraberiaCacheDesc() { ReturnCopies = true, SaveChangedExplicit = false });
            // The default key is RelativePath, the same value the Remove methods pass to
            // RemoveRange.
            indexCache.SetDefaultKeyFunction(i => i.RelativePath);
            indexCache.AddAltKeystore(PATH_KEYSTORE_NAME, (k, i) => i.RelativePath ?? "");
            indexCache.AddAltKeystore(REASON_KEYSTORE_NAME, (k, i) => i.IndexReason.ToString() ?? "");
            indexCache.AddAltKeystore(SOLUTION_KEYSTORE_NAME, (k, i) => i.IndexSolution.ToString() ?? "");
            indexCache.AddAltKeystore(INDEX_KEYSTORE_NAME, (k, i) => i.IndexType.ToString() ?? "");
            indexCache.AddAltKeystore(ERROR_INDEX_KEYSTORE_NAME, (k, i) =>
                $"{i.IndexReason.ToString()}{i.IndexType}"
            );
            indexCache.AddAltKeystore(ERROR_SOLUTION_KEYSTORE_NAME, (k, i) =>
                $"{i.IndexReason.ToString()}{i.IndexSolution}"
            );
            // The second part is "True" when the solution is neither CauseNothing nor Ignore, else
            // "False". A fresh error from AddError (CauseNothing) gets "ErrorFalse", while an
            // error later set to CauseChange gets "ErrorTrue".
            indexCache.AddAltKeystore(ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME, (k, i) =>
                $"{i.IndexReason.ToString()}{(i.IndexSolution != DB.Indexing.IndexSolution.CauseNothing && i.IndexSolution != DB.Indexing.IndexSolution.Ignore).ToString()}"
            );
            // Parts in the order reason, type, solution, which matches the string that
            // GetErrorsByIndexTypeAndSolution builds.
            indexCache.AddAltKeystore(ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME, (k, i) => 
                $"{i.IndexReason.ToString()}{i.IndexType}{i.IndexSolution}"
            );
            // Each prefix is the entry's own reason, so only ChangesSaved entries are found here
            // and only Error entries under the error keys.
            indexCache.AddAltKeystore(SAVED_INDEX_KEYSTORE_NAME, (k, i) =>
                $"{i.IndexReason.ToString()}{i.IndexType}"
            );
        }

        /// <summary>
        /// Left empty because the entries already live only in this cache, so there is nothing to
        /// load.
        /// </summary>
        public void LoadIntoCache()
        {
        }

        /// <summary>
        /// No connection exists for the memory store, so opening it only reports success.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            return true;
        }

        /// <summary>
        /// Closing likewise has no connection to release and reports success.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            return true;
        }

        /// <summary>
        /// Marks the entry with reason Error and solution CauseNothing, so the error queries list
        /// it but GetUnresolvedAndNotIgnoredErrors does not until its solution changes. A null
        /// EventType becomes an empty string, since ToString on an empty nullable returns "".
        /// </summary>
        public bool AddError(IndexData error)
        {
            try
            {
                DBIndex newIndex = new DBIndex()
                {
                    RelativePath = error.RelativePath,
                    ParentPath = error.Parent,
                    IndexType = error.IndexType,
                    IndexReason = DB.Indexing.IndexReason.Error,
                    IndexSolution = DB.Indexing.IndexSolution.CauseNothing,
                    NodeType = error.NodeType,
                    EventType = error.EventType.ToString()
                };
                indexCache.Set(newIndex);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Converts every item first, then stores them with one SetRange and one SaveChanges. An
        /// empty list stores nothing and returns true; a null list throws in the loop and returns
        /// false.
        /// </summary>
        public bool AddErrors(List<IndexData> errors)
        {
            try
            {
                List<DB.Models.Index> newIndex = new List<DBIndex>();
                foreach (var error in errors)
                {
                    newIndex.Add(new DBIndex()
                    {
                        RelativePath = error.RelativePath,
                        ParentPath = error.Parent,
                        IndexType = error.IndexType,
                        IndexReason = DB.Indexing.IndexReason.Error,
                        IndexSolution = DB.Indexing.IndexSolution.CauseNothing,
                        NodeType = error.NodeType,
                        EventType = error.EventType.ToString()
                    });
                }
                indexCache.SetRange(newIndex);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Same shape as AddError, but with reason ChangesSaved and solution CauseChange, which
        /// GetSavedByIndexType and GetAllBySolution(CauseChange) find. Its unresolved key is
        /// "ChangesSavedTrue", so GetUnresolvedAndNotIgnoredErrors, which asks for "ErrorTrue",
        /// skips it.
        /// </summary>
        public bool SaveToDo(IndexData save)
        {
            try
            {
                DBIndex newIndex = new DBIndex()
                {
                    RelativePath = save.RelativePath,
                    ParentPath = save.Parent,
                    IndexType = save.IndexType,
                    IndexReason = DB.Indexing.IndexReason.ChangesSaved,
                    IndexSolution = DB.Indexing.IndexSolution.CauseChange,
                    NodeType = save.NodeType,
                    EventType = save.EventType.ToString()
                };
                indexCache.Set(newIndex);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// List form of SaveToDo with one SetRange and one SaveChanges; an empty list returns true
        /// and a null list returns false, as in AddErrors.
        /// </summary>
        public bool SaveToDos(List<IndexData> saves)
        {
            try
            {
                List<DB.Models.Index> newIndex = new List<DBIndex>();
                foreach (var save in saves)
                {
                    newIndex.Add(new DBIndex()
                    {
                        RelativePath = save.RelativePath,
                        ParentPath = save.Parent,
                        IndexType = save.IndexType,
                        IndexReason = DB.Indexing.IndexReason.ChangesSaved,
                        IndexSolution = DB.Indexing.IndexSolution.CauseChange,
                        NodeType = save.NodeType,
                        EventType = save.EventType.ToString()
                    });
                }
                indexCache.SetRange(newIndex);
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Counts every entry in the cache, errors and saved changes alike.
        /// </summary>
        public int Count()
        {
            return indexCache.Objects.Count();
        }

        public IEnumerable<DB.Models.Index> GetAll()
        {
            return indexCache.GetAll();
        }

        /// <summary>
        /// Each getter calls ToList, so callers get a finished list; the Remove methods depend on
        /// this because they remove the entries they have just read.
        /// </summary>
        public IEnumerable<DB.Models.Index> GetAllBySolution(DB.Indexing.IndexSolution solution)
        {
            return indexCache.GetAllFromKey<string>(solution.ToString(), SOLUTION_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetAllByIndexType(DB.Indexing.IndexType indexType)
        {
            return indexCache.GetAllFromKey<string>(indexType.ToString(), INDEX_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetAllByReason(DB.Indexing.IndexReason reason)
        {
            return indexCache.GetAllFromKey<string>(reason.ToString(), REASON_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// The "Error" prefix limits results to error entries; for example, solution CauseChange is
        /// looked up as "ErrorCauseChange".
        /// </summary>
        public IEnumerable<DB.Models.Index> GetErrorsBySolution(DB.Indexing.IndexSolution solution)
        {
            return indexCache.GetAllFromKey<string>(DB.Indexing.IndexReason.Error.ToString() + solution.ToString(), ERROR_SOLUTION_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetErrorsByIndexType(DB.Indexing.IndexType indexType)
        {
            return indexCache.GetAllFromKey<string>(DB.Indexing.IndexReason.Error.ToString() + indexType.ToString(), ERROR_INDEX_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetErrorsByIndexTypeAndSolution(DB.Indexing.IndexType indexType, DB.Indexing.IndexSolution solution)
        {
            return indexCache.GetAllFromKey<string>(DB.Indexing.IndexReason.Error.ToString() + indexType.ToString() + solution.ToString(), ERROR_INDEX_AND_SOLUTION_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// Looks up "Error" + true.ToString(), that is "ErrorTrue", matching the keystore's form
        /// for errors whose solution is neither CauseNothing nor Ignore.
        /// </summary>
        public IEnumerable<DB.Models.Index> GetUnresolvedAndNotIgnoredErrors()
        {
            return indexCache.GetAllFromKey<string>(DB.Indexing.IndexReason.Error.ToString()+true.ToString(), ERROR_UNRESOLVED_AND_NOT_IGNORED_KEYSTORE_NAME).ToList();
        }

        public IEnumerable<DB.Models.Index> GetSavedByIndexType(DB.Indexing.IndexType indexType)
        {
            // Built as "ChangesSaved" plus the type name, in the same order as the SavedIndex
            // keystore lambda.
            return indexCache.GetAllFromKey<string>(DB.Indexing.IndexReason.ChangesSaved.ToString()+ indexType.ToString(), SAVED_INDEX_KEYSTORE_NAME).ToList();
        }

        /// <summary>
        /// Sets every entry, errors and saved changes alike, to the given solution and writes them
        /// back with SetRange. This also changes their unresolved keys; for example, setting Ignore
        /// gives every error "ErrorFalse", so GetUnresolvedAndNotIgnoredErrors then returns
        /// nothing.
        /// </summary>
        public bool SetSolutionForAll(DB.Indexing.IndexSolution solution)
        {
            try
            {
                List<DB.Models.Index> indexes = GetAll().ToList();
                foreach (DB.Models.Index index in indexes)
                {
                    index.IndexSolution = solution;
                }
                indexCache.SetRange(indexes.ToList());
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Update all solutions index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Only entries whose solution equals from are read, changed and written back. For example,
        /// from CauseNothing to CauseChange turns every fresh error into one that
        /// GetUnresolvedAndNotIgnoredErrors returns. If none match, SetRange gets an empty list and
        /// the method returns true.
        /// </summary>
        public bool UpdateAllSolutions(DB.Indexing.IndexSolution from, DB.Indexing.IndexSolution to)
        {
            try
            {
                List<DB.Models.Index> indexes = GetAllBySolution(from).ToList();
                foreach (DB.Models.Index index in indexes)
                {
                    index.IndexSolution = to;
                }
                indexCache.SetRange(indexes.ToList());
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Update all solutions index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Empties the whole cache, removing error and saved-change entries together.
        /// </summary>
        public bool Clear()
        {
            try
            {
                indexCache.Clear();
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes every entry of that type, errors and saved changes alike, by projecting the
        /// query results to their RelativePath keys.
        /// </summary>
        public bool RemoveByIndexType(DB.Indexing.IndexType indexType)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetAllByIndexType(indexType);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// For example, reason Error drops all error entries and ChangesSaved drops all
        /// saved-change entries.
        /// </summary>
        public bool RemoveByReason(DB.Indexing.IndexReason reason)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetAllByReason(reason);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Matches on solution alone, so entries of both reasons are removed.
        /// </summary>
        public bool RemoveBySolution(DB.Indexing.IndexSolution solution)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetAllBySolution(solution);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes only error entries, because the lookup key carries the "Error" prefix.
        /// </summary>
        public bool RemoveErrorsByIndexType(DB.Indexing.IndexType indexType)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetErrorsByIndexType(indexType);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// The key joins reason, type and solution, so only errors matching both type and solution
        /// are removed.
        /// </summary>
        public bool RemoveErrorsByIndexTypeAndSolution(DB.Indexing.IndexType indexType, DB.Indexing.IndexSolution solution)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetErrorsByIndexTypeAndSolution(indexType,solution);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes only error entries that have the given solution.
        /// </summary>
        public bool RemovetErrorsBySolution(DB.Indexing.IndexSolution solution)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetErrorsBySolution(solution);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes only ChangesSaved entries of that type, leaving errors of the same type in
        /// place.
        /// </summary>
        public bool RemoveSavedByIndexType(DB.Indexing.IndexType indexType)
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetSavedByIndexType(indexType);
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes errors whose solution is neither CauseNothing nor Ignore, which leaves fresh and
        /// ignored errors in place.
        /// </summary>
        public bool RemovetUnresolvedAndNotIgnoredErrors()
        {
            try
            {
                IEnumerable<DB.Models.Index> indexes = GetUnresolvedAndNotIgnoredErrors();
                indexCache.RemoveRange(indexes.Select(i => i.RelativePath));
                indexCache.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding index error failed", ex);
                return false;
            }
        }
    }
}
