/*
 * Two plain structs that bundle construction settings for replicas. Both carry location, sync id,
 * root, workspace, filter and temp directory. The remote one adds SQLite info and the server local
 * one adds account names. As structs they are copied on assignment, while reference fields such as
 * Root still point to the same objects.
 */
using SyncLib.Filter;

using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using DB.Data.Connection;

namespace SyncLib.Replica
{
    public struct RemoteReplicaInitializer
    {
        public Guid LocationId;
        public Guid SyncId;
        public IDirectoryInfo Root;
        public string WorkspaceName;
        public SqliteInfo Info;
        public IPathFilter Filter;
        public string TempDirectoryPath;
    }

    public struct ServerLocalReplicaInitializer
    {
        public Guid LocationId;
        public Guid SyncId;
        public IDirectoryInfo Root;
        public string WorkspaceName;
        public IPathFilter Filter;
        public string TempDirectoryPath;
        public List<string> AccountNames;
    }

}
