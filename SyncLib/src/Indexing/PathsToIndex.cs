using System.Collections.Generic;
using System.Linq;
using DB.Data.Connection;
using SyncLib.Client.DB;
using SyncLib.Indexing;

namespace SyncLib.Index.Data
{
    /// <summary>
    /// Written from its callers (065 ReplicaManager builds it over the workspace database; the Indexer restores and
    /// clears the saved paths on load, ClientIndexscheduler saves the queued ones on cancel): the paths waiting
    /// to be indexed, kept in the PathsToIndex table so they survive a restart. Like the other stores of the
    /// workspace database, it uses one unit of work per call unless a continuous connection is open.
    /// </summary>
    public class PathsToIndex : IPathsToIndex
    {
        private readonly ISqlLiteInfo dbInfo;
        private readonly object uowLock = new object();
        private ClientUnitOfWork continuousConnection;

        public PathsToIndex(ISqlLiteInfo dbInfo)
        {
            this.dbInfo = dbInfo;
        }

        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                if (continuousConnection == null)
                    continuousConnection = new ClientUnitOfWork(dbInfo);
                return true;
            }
        }

        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousConnection?.Dispose();
                continuousConnection = null;
                return true;
            }
        }

        public IndexPath Create(IndexPath path) => Create(new List<IndexPath> { path }).First();

        public List<IndexPath> Create(List<IndexPath> paths) => Use(work =>
        {
            var created = work.PathsToIndex.Create(paths);
            work.Complete();
            return created;
        });

        public List<IndexPath> GetAll() => Use(work => work.PathsToIndex.GetAll().ToList());

        public List<IndexPath> ClearAllFileSystemEvents() => Use(work => work.PathsToIndex.ClearIndexPaths());

        public void Dispose() => CloseContinuousDatabaseConnection();

        private T Use<T>(System.Func<ClientUnitOfWork, T> action)
        {
            lock (uowLock)
            {
                if (continuousConnection != null)
                    return action(continuousConnection);
            }
            using (var work = new ClientUnitOfWork(dbInfo))
                return action(work);
        }
    }
}
