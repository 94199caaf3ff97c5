/*
 * Carries every value that the LockedPath constructor copies; as a struct, it is copied whenever
 * it is passed.
 */
using System;
using IO.Path;

namespace IO.Filesystem.Locking
{
    public struct LockedPathInfo
    {
        public string WorkspaceName;
        public string OwnerName;
        public IPath Path;
        public NodeType NodeType;
        public DateTime ExpiryDateTime;
        public string LockLocationID;
        public string LocalLocationID;
    }
}
