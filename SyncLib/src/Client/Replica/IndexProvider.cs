using System.Collections.Generic;
using IO.filesystem.Watcher;
using SyncLib.DB.Indexing;
using SyncLib.Indexing;

namespace SyncLib.Client.Replica
{
    /// <summary>
    /// Written from its callers (065 ReplicaManager registers <c>new IndexProvider(indexer)</c>, ClientLocalReplica
    /// asks it): the index state and work of a workspace, answered by its indexer.
    /// </summary>
    public class IndexProvider : IIndexProvider
    {
        private readonly IIndexer indexer;

        public IndexProvider(IIndexer indexer)
        {
            this.indexer = indexer;
        }

        public bool IsUpdating => indexer.IsUpdating;

        public IndexStatus GetIndexStatus() => indexer.GetIndexStatus();

        public bool IsIndexed() => indexer.IsIndexed();

        /// <summary>Invalidates the index, so the next sync indexes the whole folder again.</summary>
        public bool ResetIndex() => indexer.InvalidateIndex();

        public bool IndexFilesystemEvents(IEnumerable<IFilesystemEvent> events) => indexer.IndexFilesystemEvents(events);
    }
}
