/*
 * Declares storage for IndexPath records waiting to be indexed. Records can be created singly or
 * as a list, read in full, or cleared of filesystem events, and a continuous database connection
 * can be opened and closed.
 */
using System.Collections.Generic;
using SyncLib.Client.DB;

namespace SyncLib.Indexing
{
    public interface IPathsToIndex
    {
        List<IndexPath> ClearAllFileSystemEvents();
        bool CloseContinuousDatabaseConnection();
        IndexPath Create(IndexPath path);
        List<IndexPath> Create(List<IndexPath> paths);
        void Dispose();
        List<IndexPath> GetAll();
        bool OpenContinuousDatabaseConnection();
    }
}
