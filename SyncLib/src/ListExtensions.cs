using System.Collections.Generic;

namespace SyncLib
{
    /// <summary>
    /// Written from its callers (009 IndexBase, 048 ClientReplicaChanges, CachedClientReplicaEvents, IgnoredEvents):
    /// splits a list into consecutive chunks of at most chunkSize items, in order (5 items by 2 give 2, 2, 1).
    /// </summary>
    public static class ListExtensions
    {
        public static List<List<T>> ChunkList<T>(this List<T> list, int chunkSize)
        {
            if (chunkSize < 1)
                chunkSize = 1;
            var chunks = new List<List<T>>();
            for (int i = 0; i < list.Count; i += chunkSize)
                chunks.Add(list.GetRange(i, System.Math.Min(chunkSize, list.Count - i)));
            return chunks;
        }
    }
}
