/*
 * Holds one entry for the IIndexInfo error and to-do methods: a relative path, its parent, index
 * and node types, and an event type that may be null.
 */
using System;
using IO;
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Indexing;

namespace SyncLib.Shared.Index
{
    public struct IndexData
    {
        public string RelativePath;
        public string Parent;
        public IndexType IndexType;
        public NodeType NodeType;
        public EventType? EventType;
    }
}
