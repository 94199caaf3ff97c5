/*
 * Stores paths queued for indexing in the PathsToIndex table. Entries are added as given with no
 * duplicate check, and ClearIndexPaths reads all rows into a list before emptying the table with
 * raw SQL, then returns what was read.
 */
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Repository;

namespace SyncLib.Client.DB
{
    public class IndexPathRepository : Repository<IndexPath>, IIndexPathRepository
    {
        public IndexPathRepository(IBraberiaContext context) : base(context)
        {
        }

        public IndexPath Create(IndexPath path)
        {
            Add(path);
            return path;
        }

        /// <summary>
        /// Returns a new list holding the same instances in input order.
        /// </summary>
        public List<IndexPath> Create(List<IndexPath> paths)
        {
            var createdPaths = new List<IndexPath>();
            foreach (var path in paths)
            {
                Add(path);
                createdPaths.Add(path);
            }

            return createdPaths;
        }

        public List<IndexPath> ClearIndexPaths()
        {
            var pathsToIndex = GetAll().ToList();
            Context.ExecuteSqlCommand("DELETE FROM PathsToIndex");
            return pathsToIndex;
        }
    }
}
