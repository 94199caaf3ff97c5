/*
 * Declares the types that make up the client's local replica: a settings bundle for creating one,
 * a delegate that fetches a byte range of a file asynchronously, the local and remote replica
 * interfaces, and a factory for client event info.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IO.filesystem.Watcher;
using DB.Data.Connection;
using IO.Path;
using DaldeNor;
using Sync.Archive;
using Sync.Node;
using Sync.Replica;
using SyncLib.Archive;
using Ignores;
using System.IO.Abstractions;
using Logging;
using DeltaSync;
using IO;
using Messaging.Response;
using SyncLib.DB.Models.Info;
using Messaging;
using Messaging.Request;
using SyncLib.DB.Models;
using AccessControl.Client.Path;
using AccessControl.Path;
using SyncLib.EventSupply;
using System.Data.SQLite;
using SyncLib.DB;
using Sync;
using Messaging.Enum;
using DB;
using System.Collections.Concurrent;
using SyncLib.DB.Indexing;
using AccessControl;
using IPath = IO.Path.IPath;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    /// <summary>
    /// Plain field bundle with no constructor, so any field left unset keeps its default:
    /// Guid.Empty for the ids and null for the rest.
    /// </summary>
    public struct ClientLocalReplicaInitializer
    {
        public Guid LocationId;
        public Guid SyncId;
        public IDirectoryInfo Root;
        public string WorkspaceName;
        public ISqlLiteInfo Info;
        public IIgnoreFilter Filter;
        public string TempDirectoryPath;
    }

    /// <summary>
    /// Yields the bytes as a task; the three numeric arguments are passed through as given, and how
    /// they bound the read is up to the implementation.
    /// </summary>
    public delegate Task<byte[]> GetFileDelegate(IFileNode node, long startByte, long endByte, long processedBytes);

    public interface IClientLocalReplica : ILocalReplica, ILoadable
    {
        IClientArchive Archive { get; }

        IPathPermissions Permissions { get; }

        IPathPermissionUpdater PermissionUpdater { get; }

        IClientReplicaEvents ReplicaEvents { get; }

        IClientReplicaChanges ReplicaChanges { get; }


        IProgressProvider ProgressProvider { get; }


        List<Event> GetNewEvents();

        void AddPathsToQueue(List<IFilesystemEvent> pChangedPaths);

        void UpdateNode(INodeInfo pNode);

        void RevertLocalChanges(IPath path);

        void InitializeEventSupply(IEventSupply eventSupplier);

        void SetImported();

        /// <summary>
        /// Returns void, so callers cannot await it or observe its completion through this
        /// signature.
        /// </summary>
        void LoadDataAsync();

        void ReloadPermissions();

        void ReloadEvents();

        IndexStatus GetIndexStatus();
    }


    public interface IClientRemoteReplica : IRemoteReplica
    {
        void SetGetEventsConfirmation();

        /// <summary>
        /// Same signature as the local replica's GetNewEvents, so both sides return new events as
        /// lists of the database Event model.
        /// </summary>
        List<Event> GetNewEvents();
    }

    public interface IClientEventFactory
    {
        IClientEventInfo Create(IPath path, SyncLib.DB.EventType eventType, NodeType nodeType);
    }
}
