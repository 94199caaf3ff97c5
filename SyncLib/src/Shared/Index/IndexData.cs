/*
 * Carries one indexed path, its parent, its index type, its node type and an optional event type.
 */
using IO;
using System;

using DB = SyncLib.DB;

namespace SyncLib.Shared.Index
{
    public struct IndexData
    {
        public string RelativePath;
        public string Parent;
        public DB.Indexing.IndexType IndexType;
        public NodeType NodeType;
        public DB.EventType? EventType;
    }
}
