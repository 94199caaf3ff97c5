using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using AccessControl;
using AccessControl.Client.Path;
using AccessControl.Path;
using DaldeNor;
using DeltaSync.DornevioFile;
using IO;
using IO.filesystem.Watcher;
using IO.Path;
using Logging;
using Messaging.Enum;
using Sync.Messaging.Enum;
using Sync.Node;
using Sync.Replica;
using SyncLib.Archive;
using SyncLib.DB.Indexing;
using SyncLib.EventSupply;
using SyncLib.FileSystem;
using IPath = IO.Path.IPath;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    /// <summary>
    /// Written from its callers (065 ReplicaManager resolves it from the workspace's container, then calls
    /// InitialiseFileSystemActions and InitializeEventSupply; NewSyncJob, the 007 handlers and gatherer, 068 use it
    /// through IClientLocalReplica): the local side of a sync over 027's LocalReplica. Disk work (nodes, files,
    /// downloads through the DataDownloader providers, deletes) goes through 048's ClientFileSystemActions; the
    /// archive, the events, the permissions and the index are the workspace's own stores.
    /// </summary>
    public class ClientLocalReplica : LocalReplica, IClientLocalReplica
    {
        private readonly LogGroup logs;
        private readonly IIndexProvider indexProvider;
        private readonly IReplicaSettings replicaSettings;
        private readonly IAccountIDProvider accountIDProvider;
        private IEventSupply eventSupply;

        public ClientLocalReplica(ClientLocalReplicaInitializer initializer, IClientArchive archive, ILocalRootNode rootNode,
            IPathFactory pathFactory, IFileSystem filesystem, IFileSystemActionsNew fileSystemActionsNew,
            IClientReplicaEvents replicaEvents, IClientReplicaChanges replicaChanges, IPathPermissionUpdater permissionUpdater,
            IProgressProvider progressProvider, IIndexProvider indexProvider, IReplicaSettings replicaSettings,
            IAccountIDProvider accountIDProvider, LogGroup logs)
            : base(archive, initializer.Filter, rootNode, pathFactory, filesystem, fileSystemActionsNew)
        {
            WorkspaceName = initializer.WorkspaceName;
            LocationId = initializer.LocationId;
            TempDirectoryPath = initializer.TempDirectoryPath;
            DbInfo = initializer.Info;
            Archive = archive;
            ReplicaEvents = replicaEvents;
            ReplicaChanges = replicaChanges;
            PermissionUpdater = permissionUpdater;
            ProgressProvider = progressProvider;
            this.indexProvider = indexProvider;
            this.replicaSettings = replicaSettings;
            this.accountIDProvider = accountIDProvider;
            this.logs = logs;
        }

        public new IClientArchive Archive { get; }
        public IClientReplicaEvents ReplicaEvents { get; }
        public IClientReplicaChanges ReplicaChanges { get; }
        public IPathPermissionUpdater PermissionUpdater { get; }
        public IPathPermissions Permissions => PermissionUpdater.PathPermissionInstance;
        public IProgressProvider ProgressProvider { get; }

        /// <summary>Disk work; ReplicaManager sets it up once the replica is built (its helper needs the replica).</summary>
        public void InitialiseFileSystemActions()
        {
            fileSystemActions = new ClientFileSystemActions(this, ProgressProvider);
        }

        public void InitializeEventSupply(IEventSupply eventSupplier)
        {
            eventSupply = eventSupplier;
        }

        #region loading: the events and the permissions

        public event EventHandler<LoadedEventArgs> Loaded;

        // The hybrid archive answers from its database until its cache is loaded: what the replica loads, and 068
        // WorkspaceTask reloads and waits on, is its events and permissions.
        private IEnumerable<ILoadable> Parts => new ILoadable[] { ReplicaEvents as ILoadable, PermissionUpdater }.Where(p => p != null);

        public bool IsLoaded => Parts.All(p => p.IsLoaded);

        public IEnumerable<LoadStateResult> LoadingState => Parts.SelectMany(p => p.LoadingState).ToList();

        public void Load()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Exception failure = null;
            foreach (var part in Parts)
            {
                try { part.Load(); }
                catch (Exception e) { failure = failure ?? e; LogError($"Loading {part.GetType().Name} of {WorkspaceName} failed", e); }
            }
            Loaded?.Invoke(this, new LoadedEventArgs(watch.Elapsed, failure));
        }

        public Task LoadAsync() => Task.Run(() => Load());

        public void LoadDataAsync() => _ = LoadAsync();

        public void ReloadPermissions() => _ = PermissionUpdater.LoadAsync();

        public void ReloadEvents() => _ = (ReplicaEvents as ILoadable)?.LoadAsync();

        #endregion

        #region events and index

        public List<Event> GetNewEvents() => ReplicaEvents.GetNewEvents();

        /// <summary>A handled event is done with: it leaves the event store.</summary>
        public override void EventHandled(Event @event) => ReplicaChanges.DeleteEvent(@event);

        public void RevertLocalChanges(IPath path) => ReplicaEvents.RevertLocalChanges(path.Relative);

        /// <summary>Watcher changes go to the indexer, which turns them into events.</summary>
        public void AddPathsToQueue(List<IFilesystemEvent> pChangedPaths) => indexProvider.IndexFilesystemEvents(pChangedPaths);

        public IndexStatus GetIndexStatus() => indexProvider.GetIndexStatus();

        public override bool ResetIndex() => indexProvider.ResetIndex();

        public override bool IsIndexed() => indexProvider.IsIndexed();

        /// <summary>The workspace has been synced once: SyncDecider asks for no full sync any more.</summary>
        public void SetImported() => replicaSettings.SetByName("Imported", bool.TrueString);

        /// <summary>
        /// The local side allows a sync once its stores are loaded and its index is complete (a refused sync is where
        /// 065 NewSyncJob indexes the workspace); the transfer type is the server's to give (RemoteReplica.SyncRequest),
        /// Binary here.
        /// </summary>
        public override Tuple<bool, string, TransferType> SyncRequest()
        {
            if (!IsLoaded)
                return Tuple.Create(false, "Local replica of " + WorkspaceName + " is not loaded yet", TransferType.Binary);
            if (indexProvider.IsUpdating)
                return Tuple.Create(false, "The index of " + WorkspaceName + " is being updated", TransferType.Binary);
            if (!indexProvider.IsIndexed())
                return Tuple.Create(false, "The index of " + WorkspaceName + " is not complete", TransferType.Binary);
            return Tuple.Create(true, string.Empty, TransferType.Binary);
        }

        public override List<string> GetAccounts() => accountIDProvider.GetLoggedOnAccountIDs().Select(id => id.ToString()).ToList();

        #endregion

        #region disk

        public override Task AddFile(IFileNode pNode, TransferType transferType, IRemoteReplica pRemoteReplica) =>
            fileSystemActions.AddFile(pNode, pRemoteReplica, transferType);

        public override Task UpdateFile(IFileNode pNode, TransferType transferType, IRemoteReplica pRemoteReplica) =>
            fileSystemActions.UpdateFile(pNode, pRemoteReplica, transferType);

        public override Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delta) =>
            fileSystemActions.UpdateFileRsync(pNode, pRemoteReplica, delta);

        public override ResponseCode Delete(IPath pPath, NodeType pNodeType)
        {
            fileSystemActions.Delete(pPath, pNodeType);
            return ResponseCode.Success;
        }

        public override void AddDirectory(IDirectoryNode pNode) => fileSystemActions.AddDirectory(pNode);

        public override byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte) => fileSystemActions.GetFile(pNode, pStartByte, pEndByte);

        /// <summary>Creates the missing parent folders; each one created is recorded in the archive unless told not to.</summary>
        public override void CreateParentsForNode(IPath pPath, bool skipNodeCreation = false) =>
            fileSystemActions.CreateParentsForNode(pPath, skipNodeCreation ? null : (dir, _) => Archive.AddDirectory(dir));

        /// <summary>Copies the given node's times onto the file on disk.</summary>
        public void UpdateNode(INodeInfo pNode) => fileSystemActions.UpdateNode(pNode);

        public override void SetSyncId(IIdentifiable uniqueId) => fileSystemActions?.SetSyncId(uniqueId);

        public override bool TryGetNode(IPath pPath, out INodeInfo node) => fileSystemActions.TryGetNode(pPath, out node);

        public override bool TryGetFileNode(IPath pPath, out IFileNode fileNode)
        {
            fileNode = fileSystemActions.TryGetNode(pPath, out INodeInfo node) ? node as IFileNode : null;
            return fileNode != null;
        }

        public override bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode)
        {
            directoryNode = fileSystemActions.TryGetNode(pPath, out INodeInfo node) ? node as IDirectoryNode : null;
            return directoryNode != null;
        }

        public override void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths) =>
            fileSystemActions.GetNodes(pPaths, out foundNodes, out errorsOnNodePaths);

        /// <summary>Ignored children (the replica's own .Sync folder among them) are left out, as the remote replica's listing does:
        /// a full sync stores no event for them, and 007 ReplicaComparer needs one for every node it compares.</summary>
        public override List<INodeInfo> GetChildNodes(IPath pPath) =>
            IgnoreFilter?.Filter(fileSystemActions.GetChildNodes(pPath), n => n.Path.Relative, Ignores.FilterMode.Children).ToList() ?? fileSystemActions.GetChildNodes(pPath);

        public override List<INodeInfo> GetChildNodes(List<IPath> pPaths) => pPaths.SelectMany(p => GetChildNodes(p)).ToList();

        #endregion

        public override void LogSyncInfo(string info) => logs?.Info(info);

        public override void LogError(string info, Exception ex) => logs?.Error(info, ex);

        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            LogSyncInfo($"Local replica of {WorkspaceName} cancelled: {info}");
            confirmCancel.Confirm();
        }
    }
}
