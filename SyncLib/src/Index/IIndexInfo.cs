/*
 * Stores index entries built from IndexData, either as errors or as saved changes awaiting work,
 * and lets callers query, count, relabel and remove them by index type, reason and solution. Each
 * Add and Save call has a single-item form and a list form. Every method that changes entries
 * returns a bool that reports whether the change succeeded. Queries return Index models rather
 * than the IndexData that was passed in.
 */
using DB = SyncLib.DB;
using SyncLib.Shared.Index;
using System;
using System.Collections.Generic;
using SyncLib.DB.Models;

namespace SyncLib.Index
{
    public interface IIndexInfo
    {
        /// <summary>
        /// In MemoryIndexInfo this is always true, because nothing needs loading from storage.
        /// </summary>
        bool Loaded { get; }

        bool AddError(IndexData error);
        bool AddErrors(List<IndexData> errors);
        bool SaveToDo(IndexData save);
        bool SaveToDos(List<IndexData> saves);
        void LoadIntoCache();
        /// <summary>
        /// Paired with OpenContinuousDatabaseConnection to frame a series of calls; MemoryIndexInfo
        /// has no connection and returns true for both.
        /// </summary>
        bool CloseContinuousDatabaseConnection();
        IEnumerable<DB.Models.Index> GetAll();
        IEnumerable<DB.Models.Index> GetAllByIndexType(DB.Indexing.IndexType indexType);
        IEnumerable<DB.Models.Index> GetAllByReason(DB.Indexing.IndexReason reason);
        IEnumerable<DB.Models.Index> GetAllBySolution(DB.Indexing.IndexSolution solution);
        IEnumerable<DB.Models.Index> GetErrorsByIndexType(DB.Indexing.IndexType indexType);
        IEnumerable<DB.Models.Index> GetErrorsByIndexTypeAndSolution(DB.Indexing.IndexType indexType, DB.Indexing.IndexSolution solution);
        IEnumerable<DB.Models.Index> GetErrorsBySolution(DB.Indexing.IndexSolution solution);
        IEnumerable<DB.Models.Index> GetSavedByIndexType(DB.Indexing.IndexType indexType);
        /// <summary>
        /// In MemoryIndexInfo these are the error entries whose solution is neither CauseNothing
        /// nor Ignore.
        /// </summary>
        IEnumerable<DB.Models.Index> GetUnresolvedAndNotIgnoredErrors();
        bool Clear();
        bool RemoveByIndexType(DB.Indexing.IndexType indexType);
        bool RemoveByReason(DB.Indexing.IndexReason reason);
        bool RemoveBySolution(DB.Indexing.IndexSolution solution);
        bool RemoveErrorsByIndexType(DB.Indexing.IndexType indexType);
        bool RemoveErrorsByIndexTypeAndSolution(DB.Indexing.IndexType indexType, DB.Indexing.IndexSolution solution);
        bool RemovetErrorsBySolution(DB.Indexing.IndexSolution solution);
        bool RemoveSavedByIndexType(DB.Indexing.IndexType indexType);
        bool RemovetUnresolvedAndNotIgnoredErrors();
        int Count();
        bool SetSolutionForAll(DB.Indexing.IndexSolution solution);
        /// <summary>
        /// Changes only the entries whose solution equals from; SetSolutionForAll changes every
        /// entry.
        /// </summary>
        bool UpdateAllSolutions(DB.Indexing.IndexSolution from, DB.Indexing.IndexSolution to);
        bool OpenContinuousDatabaseConnection();
    }
}
