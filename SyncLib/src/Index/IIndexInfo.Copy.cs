/*
 * Declares the contract for an index store of DB.Models.Index records. Entries built from
 * IndexData are added as errors or to-dos, and the index can be loaded into a cache. Records can
 * be queried or removed, filtered by index type, reason or solution, and their solutions can be
 * rewritten. A pair of members opens and closes a continuous database connection.
 */
using System.Collections.Generic;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.Shared.Index;

namespace SyncLib.Index
{
    public interface IIndexInfo
    {
        bool Loaded { get; }

        /// <summary>
        /// Each add and save comes in two forms, one taking a single IndexData and one taking a
        /// List of them.
        /// </summary>
        bool AddError(IndexData error);
        bool AddErrors(List<IndexData> errors);
        bool SaveToDo(IndexData save);
        bool SaveToDos(List<IndexData> saves);

        // Method for synchronously loading the index into the cache
        void LoadIntoCache();

        bool CloseContinuousDatabaseConnection();
        /// <summary>
        /// The qualified DB.Models.Index name is needed because, inside the SyncLib.Index
        /// namespace, a bare Index resolves to that namespace rather than to the model type.
        /// </summary>
        IEnumerable<DB.Models.Index> GetAll();
        IEnumerable<DB.Models.Index> GetAllByIndexType(IndexType indexType);
        IEnumerable<DB.Models.Index> GetAllByReason(IndexReason reason);
        IEnumerable<DB.Models.Index> GetAllBySolution(IndexSolution solution);
        IEnumerable<DB.Models.Index> GetErrorsByIndexType(IndexType indexType);
        IEnumerable<DB.Models.Index> GetErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution);
        IEnumerable<DB.Models.Index> GetErrorsBySolution(IndexSolution solution);
        IEnumerable<DB.Models.Index> GetSavedByIndexType(IndexType indexType);
        IEnumerable<DB.Models.Index> GetUnresolvedAndNotIgnoredErrors();
        /// <summary>
        /// The removal members mirror the Get filters above, and each returns a bool.
        /// </summary>
        bool Clear();
        bool RemoveByIndexType(IndexType indexType);
        bool RemoveByReason(IndexReason reason);
        bool RemoveBySolution(IndexSolution solution);
        bool RemoveErrorsByIndexType(IndexType indexType);
        bool RemoveErrorsByIndexTypeAndSolution(IndexType indexType, IndexSolution solution);
        bool RemovetErrorsBySolution(IndexSolution solution);
        bool RemoveSavedByIndexType(IndexType indexType);
        bool RemovetUnresolvedAndNotIgnoredErrors();
        int Count();
        bool SetSolutionForAll(IndexSolution solution);
        /// <summary>
        /// Unlike SetSolutionForAll, which takes one solution, this member also takes the solution
        /// value to change from.
        /// </summary>
        bool UpdateAllSolutions(IndexSolution from, IndexSolution to);


        /// <summary>
        /// Counterpart to CloseContinuousDatabaseConnection, which is declared above.
        /// </summary>
        bool OpenContinuousDatabaseConnection();
    }
}
