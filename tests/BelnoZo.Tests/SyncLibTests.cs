/*
 * Exercises the sync client end to end on a real temporary folder. Each test opens a workspace
 * through Open, which wires database, archive, event stores, indexer and local replica in
 * dependency order, then drives indexing, event comparison, ordering, conflict handling, handlers,
 * watching or a download. The constructor sets process-wide state (loggers, path factories, a
 * container registration, the database folder) before any workspace exists, and Dispose removes
 * the temporary tree. Event fixtures come from Ev, Local and Remote, and handlers come from
 * SyncHandlerFactory with a throwaway Job. The download test links two message clients through an
 * in-memory pipe to a folder replica that serves the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AccessControl;
using AccessControl.Client.Path;
using DaldeNor;
using Ignores;
using IO;
using IO.filesystem.Watcher;
using IO.Path;
using Logging;
using Logging.NLog;
using Sync;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Archive;
using SyncLib.Client;
using SyncLib.Client.DB;
using SyncLib.Client.Node;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using SyncLib.FileSystem;
using SyncLib.Index.Data;
using SyncLib.Indexing;
using Unity;
using Unity.Injection;
using Xunit;
using FileSystem = System.IO.Abstractions.FileSystem;
using IPath = IO.Path.IPath;
using Event = SyncLib.DB.Models.Event;

namespace BelnoZo.Tests
{
    /// <summary>
    /// The SyncLib client assemblies (009+048+088, 007, 041, 057, 067) on a local folder and its archive database,
    /// wired the way 065 ReplicaManager wires a workspace.
    /// </summary>
    [Collection("ClientDatabases")]
    public class SyncLibTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder under the temp path, named with a fresh GUID in
        /// "N" form (32 hex digits, no dashes), so workspaces of different tests never share files
        /// or databases.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "slib-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Global setup every workspace depends on; it runs once per test because xUnit builds a
        /// new instance for each test.
        /// </summary>
        public SyncLibTests()
        {
            LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            // Paths built later through GlobalPathFactory use the macOS rootless and relative
            // factories, so this must run before any workspace creates paths.
            GlobalPathFactory.SetFactories(new IO.filesystem.unix.mac.Path.MacRootlessPathFactory(), new IO.filesystem.unix.mac.Path.MacRelativePathFactory()); // as the macOS start (056 MainClass)
            // Registers ClientLocalFileNode as the ILocalFileNode named "node_info" in the shared
            // container, telling it to use the constructor that takes an IRootNode and an
            // IFileInfo.
            SynclibContainer.Get().RegisterType<ILocalFileNode, ClientLocalFileNode>("node_info", new InjectionConstructor(typeof(IRootNode), typeof(System.IO.Abstractions.IFileInfo)));
            Directory.CreateDirectory(Path.Combine(dir, "ws"));
            // Points the database factory at the test folder; the DBInfoFactory.Create calls in
            // Open rely on this having run first.
            DBInfoFactory.Init(dir);
        }

        public void Dispose()
        {
            // Deletes the whole test tree recursively; an IOException, such as one from a file
            // still held open, is swallowed so cleanup never fails a test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Account source for the replica and the permission updater: one logged-on account,
        /// Guid.Empty, and no logged-off ones.
        /// </summary>
        private class NoAccounts : IAccountIDProvider
        {
            public IEnumerable<Guid> GetLoggedOnAccountIDs() => new[] { Guid.Empty };
            public IEnumerable<Guid> GetLoggedOffAccountIDs() => new Guid[0];
        }

        /// <summary>
        /// Replica settings fixed to the name "ws"; every unit of work it asks for, whatever the
        /// name, is opened on the one workspace database.
        /// </summary>
        private class WorkspaceSettings : ReplicaSettings
        {
            private readonly DB.Data.Connection.ISqlLiteInfo db;
            public WorkspaceSettings(DB.Data.Connection.ISqlLiteInfo db) : base("ws") { this.db = db; }
            protected override SyncLib.DB.UnitOfWork.IBaseUnitOfWork GetUnitOfWork(string name) => new ClientUnitOfWork(db);
        }

        /// <summary>One workspace as ReplicaManager builds it: archive database, stores, indexer, local replica.</summary>
        private class Workspace
        {
            /// <summary>
            /// Handles to every part Open wires, kept so tests can drive the indexer, changes and
            /// replica and inspect the database directly.
            /// </summary>
            public string Root;
            public DB.Data.Connection.ISqlLiteInfo Db;
            public ClientUnitOfWorkProvider Provider;
            public LocalRootNode RootNode;
            public IPathFactory Paths;
            public IClientArchive Archive;
            public CachedClientReplicaEvents Events;
            public ClientReplicaChanges Changes;
            public Indexer Indexer;
            public ClientLocalReplica Replica;

            /// <summary>
            /// Turns a workspace-relative path such as "Sub/B.txt" into the path object the indexer
            /// and replica use; its Absolute form lies under Root.
            /// </summary>
            public IPath P(string relative) => Paths.CreateFromRelativePath(relative);

            public void Write(string relative, string text)
            {
                // Creates missing parent folders first, so nested paths like "Sub/B.txt" can be
                // written in one call.
                Directory.CreateDirectory(Path.GetDirectoryName(P(relative).Absolute));
                File.WriteAllText(P(relative).Absolute, text);
            }

            public List<string> StoredNodes()
            {
                // Opens a fresh unit of work per call and disposes it at once, so each read sees
                // what earlier steps committed; returns relative paths sorted with the default
                // string comparer.
                using (var uow = Provider.Get())
                    return uow.Nodes.GetAll().Select(n => n.Path).OrderBy(p => p).ToList();
            }

            public List<Event> StoredEvents()
            {
                using (var uow = Provider.Get())
                    return uow.Events.GetAll().ToList();
            }
        }

        /// <summary>
        /// Builds one workspace in the order its parts depend on each other: database and provider,
        /// root node and path factory, archive, cached events, change handler, indexer, then the
        /// replica that takes all of them. With no filter given, an IgnoreFilter with two empty
        /// lists is used. The name picks both the folder and the database.
        /// </summary>
        private Workspace Open(IIgnoreFilter filter = null, string name = "ws")
        {
            filter = filter ?? new IgnoreFilter(new List<string>(), new List<string>());
            Directory.CreateDirectory(Path.Combine(dir, name));
            var ws = new Workspace { Root = Path.Combine(dir, name), Db = DBInfoFactory.Create(name) };
            ws.Provider = new ClientUnitOfWorkProvider(ws.Db);
            ws.RootNode = new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(ws.Root));
            ws.Paths = new IO.filesystem.unix.mac.Path.MacPathFactory(ws.Root);
            ws.Archive = new ClientHybridArchive(ws.RootNode, name, ws.Db);
            ws.Events = new CachedClientReplicaEvents(ws.Provider);
            ws.Changes = new ClientReplicaChanges(ws.Events, filter, new IgnoredEvents(ws.Provider), new UnhandledEvents(ws.Provider), name);
            var fsActions = new FilesystemActionsNew(ws.RootNode, new FileSystem(), ws.Paths);
            var logs = new LogGroup();
            ws.Indexer = new Indexer(logs, ws.RootNode, ws.Archive, name, new ClientIndexInfo(ws.Db), filter, ws.Paths,
                new PathsToIndex(ws.Db), ws.Changes, ws.Db, fsActions);
            // Initializer for the replica: a fresh location id each time, the workspace root, its
            // database and filter, and a temp folder ".Sync/" inside the root.
            var initializer = new ClientLocalReplicaInitializer
            {
                LocationId = Guid.NewGuid(), Root = new FileSystem().DirectoryInfo.FromDirectoryName(ws.Root), WorkspaceName = name,
                Info = ws.Db, Filter = filter, TempDirectoryPath = ws.Root + "/.Sync/",
            };
            ws.Replica = new ClientLocalReplica(initializer, ws.Archive, ws.RootNode, ws.Paths, new FileSystem(), fsActions, ws.Events, ws.Changes,
                new PathPermissionUpdater(name, new IO.filesystem.unix.mac.Path.MacRelativePathFactory(), new NoAccounts(), 2), new ProgressProvider(), new IndexProvider(ws.Indexer),
                new WorkspaceSettings(ws.Db), new NoAccounts(), logs);
            // Called after the replica is constructed and before the workspace is handed to a
            // test.
            ws.Replica.InitialiseFileSystemActions();
            return ws;
        }

        [Fact]
        public void A_local_folder_is_indexed_into_its_archive_database()
        {
            // The filter's first list holds the pattern \.tmp$, so Sub/skip.tmp must stay out of
            // the archive.
            var ws = Open(new IgnoreFilter(new List<string> { @"\.tmp$" }, new List<string>()));
            ws.Write("A.txt", "a");
            ws.Write("Sub/B.txt", "bb");
            ws.Write("Sub/skip.tmp", "x");

            Assert.True(ws.Indexer.Index());

            // The folder Sub is stored as a node of its own, next to the two files, while skip.tmp
            // is absent.
            Assert.Equal(new[] { "A.txt", "Sub", "Sub/B.txt" }, ws.StoredNodes());
            Assert.True(ws.Indexer.IsIndexed());
            // Looked up as "sub/b.txt" in lower case, the stored Sub/B.txt is still found, and its
            // size is the 2 bytes of "bb".
            Assert.True(ws.Archive.TryGetFileNode(ws.P("sub/b.txt"), out var stored));
            Assert.Equal(2L, stored.Size);
        }

        [Fact]
        public void Local_changes_the_watcher_reports_become_events()
        {
            var ws = Open();
            ws.Write("A.txt", "a");
            ws.Write("Sub/B.txt", "bb");
            ws.Write("Same.txt", "s");
            // A full index runs first, so the later watcher batch is compared against stored
            // nodes.
            Assert.True(ws.Indexer.Index());

            ws.Write("A.txt", "changed");
            File.Delete(ws.P("Sub/B.txt").Absolute);
            ws.Write("C.txt", "c");
            // The changes go in as one batch, as a watcher would report them; Same.txt is reported
            // as updated although its content was never rewritten.
            Assert.True(ws.Indexer.IndexFilesystemEvents(new IFilesystemEvent[]
            {
                new FilesystemEvent(ws.P("A.txt"), FilesystemEventType.DataUpdated),
                new FilesystemEvent(ws.P("Sub/B.txt"), FilesystemEventType.Deleted),
                new FilesystemEvent(ws.P("C.txt"), FilesystemEventType.New),
                new FilesystemEvent(ws.P("Same.txt"), FilesystemEventType.DataUpdated), // unchanged: no event
            }));

            // Stored as local changes under the names of the handlers that upload them.
            var events = ws.StoredEvents().OrderBy(e => e.Path).ToList();
            Assert.Equal(new[] { ("A.txt", "DataUpdated", "File", "LocalChange"), ("C.txt", "New", "File", "LocalChange"), ("Sub/B.txt", "Deleted", "File", "LocalChange") },
                events.Select(e => (e.Path, e.EventType, e.NodeType, e.SyncType)));
            // Each stored event, wrapped in a CompareEvent, goes to the handler factory, and the
            // handler's type name with its namespace prefix cut off names it. In path order A.txt,
            // C.txt, Sub/B.txt these are Local.File.DataUpdated, Local.File.New and
            // Local.File.Deleted.
            Assert.Equal(new[] { "Local.File.DataUpdated", "Local.File.New", "Local.File.Deleted" }, events.Select(e => SyncHandlerFactory.Instance.CreateHandler(new Job(), new CompareEvent(e),
                ws.Replica, null, new SyncNodeCache(ws.RootNode), LogManager.GetClassLogger(typeof(SyncLibTests))).GetType().FullName.Replace("SyncLib.Client.Syncing.", "")));
            // Sub/B.txt is gone from the nodes after its delete, while the folder Sub stays.
            Assert.Equal(new[] { "A.txt", "C.txt", "Same.txt", "Sub" }, ws.StoredNodes());
            // The replica reports the same three pending events.
            Assert.Equal(3, ws.Replica.GetNewEvents().Count);
        }

        /// <summary>
        /// Builds an event with the given direction and side and with SyncStatus None; Local and
        /// Remote below each fix direction and side as a pair.
        /// </summary>
        private static Event Ev(string path, EventType type, NodeType node, SyncDirection direction, SyncPathType syncType) =>
            new Event(path, new ClientEventInfo(path, type, node) { SyncDirection = direction, SyncType = syncType, SyncStatus = SyncStatus.None });

        private static Event Local(string path, EventType type, NodeType node = NodeType.File) =>
            Ev(path, type, node, SyncDirection.LocalToRemote, SyncPathType.LocalChange);

        private static Event Remote(string path, EventType type, NodeType node = NodeType.File) =>
            Ev(path, type, node, SyncDirection.RemoteToLocal, SyncPathType.RemoteChange);

        [Fact]
        public void The_comparer_pairs_local_and_remote_events_and_they_are_ordered_and_filtered()
        {
            var ws = Open();
            // The comparer is built with null for its other two arguments; only the local replica
            // is given.
            var comparer = new EventComparer(null, ws.Replica, null);
            var compared = comparer.Compare(new NewPathEntries
            {
                LocalEvents = new List<Event> { Local("Docs/A.txt", EventType.New), Local("Docs", EventType.New, NodeType.Directory), Local("Old.txt", EventType.Deleted) },
                RemoteEvents = new List<Event> { Remote("B.txt", EventType.DataUpdated), Remote("C?.txt", EventType.New), Remote("Docs/a.TXT", EventType.DataUpdated) },
            });

            // One compare event per path (by key), local ones first; the path both sides changed is a conflict.
            Assert.Equal(new[] { "Docs/A.txt", "Docs", "Old.txt", "B.txt", "C?.txt" }, compared.Select(c => c.Event.Path));
            // Docs/A.txt is the one path both lists hold: the remote Docs/a.TXT differs only in
            // case and pairs with it under one key, so it becomes the conflict and only five
            // compare events come back.
            Assert.Equal(new[] { "Docs/A.txt" }, compared.Where(c => c.IsConflict).Select(c => c.Event.Path));

            // Directories first, then creates before updates before deletes, shorter paths first.
            var ordered = new EventOrderer().SortEvents(compared.Where(c => !c.IsConflict).ToList());
            // Trace: Docs is the only directory and goes first; then C?.txt is New, B.txt is
            // DataUpdated and Old.txt is Deleted, giving create, update, delete order. The
            // conflicting Docs/A.txt was removed before sorting.
            Assert.Equal(new[] { "Docs", "C?.txt", "B.txt", "Old.txt" }, ordered.Select(c => c.Event.Path));

            // The filter splits the ordered list by which names the workspace's path factory
            // accepts.
            var filtered = new InvalidCharactersFilter(ws.Paths).Filter(ordered);
            // C?.txt, the only name containing "?", is the single filtered event; the others keep
            // their sorted order.
            Assert.Equal("C?.txt", Assert.Single(filtered.FilteredEvents).Event.Path);
            Assert.Equal(new[] { "Docs", "B.txt", "Old.txt" }, filtered.RemainingEvents.Select(c => c.Event.Path));
        }

        [Fact]
        public void High_priority_events_are_still_ordered_among_themselves()
        {
            var ws = Open();
            // Local function that gives a local New event with HighPriority set.
            Event High(string path, NodeType node) =>
                new Event(path, new ClientEventInfo(path, EventType.New, node) { SyncDirection = SyncDirection.LocalToRemote, SyncType = SyncPathType.LocalChange, SyncStatus = SyncStatus.None, HighPriority = true });
            var compared = new EventComparer(null, ws.Replica, null).Compare(new NewPathEntries
            {
                LocalEvents = new List<Event> { High("Docs/A.txt", NodeType.File), High("Docs", NodeType.Directory) },
                RemoteEvents = new List<Event>(),
            });

            // The new folder is still created before the new file in it.
            Assert.Equal(new[] { "Docs", "Docs/A.txt" }, new EventOrderer().SortEvents(compared).Select(c => c.Event.Path));
        }

        [Fact]
        public void A_conflict_is_recorded_with_both_sides_and_only_safe_conflicts_are_solved_without_the_user()
        {
            var ws = Open();
            var compared = new EventComparer(null, ws.Replica, null).Compare(new NewPathEntries
            {
                LocalEvents = new List<Event> { Local("A.txt", EventType.Update), Local("Gone.txt", EventType.FileDeleted) },
                RemoteEvents = new List<Event> { Remote("A.txt", EventType.Delete), Remote("Gone.txt", EventType.FileDeleted) },
            });
            // A.txt was updated locally and deleted remotely.
            var conflict = compared.Single(c => c.Event.Path == "A.txt");
            Assert.True(conflict.IsConflict);
            // ConflictTypes keeps both sides: the local and remote event types and their sync
            // directions.
            Assert.Equal((EventType.Update, EventType.Delete), (conflict.ConflictTypes.LocalEventType, conflict.ConflictTypes.RemoteEventType));
            Assert.Equal((SyncDirection.LocalToRemote, SyncDirection.RemoteToLocal), (conflict.ConflictTypes.LocalSyncDirection, conflict.ConflictTypes.RemoteSyncDirection));

            // Deleted on both sides is solved on its own; the update/delete clash is left for the user.
            var unsolved = new ConflictHandler(null, ws.Replica).HandleConflicts(compared, false);
            // HandleConflicts returns the conflicts it could not solve; A.txt is the only one.
            Assert.Equal("A.txt", Assert.Single(unsolved).Event.Path);
            // The unsolved conflict is also taken out of the list passed in, so that list changes
            // in place.
            Assert.DoesNotContain(compared, c => c.Event.Path == "A.txt");
            // Gone.txt, deleted on both sides, stays in the list but no longer as a conflict.
            Assert.False(compared.Single(c => c.Event.Path == "Gone.txt").IsConflict);
        }

        /// <summary>
        /// Minimal job identity the handler factory needs; each instance carries a new GUID.
        /// </summary>
        private class Job : IIdentifiable
        {
            public Guid UniqueId { get; } = Guid.NewGuid();
        }

        [Fact]
        public async System.Threading.Tasks.Task A_handler_is_found_for_each_event_kind_and_a_remote_delete_removes_the_local_file()
        {
            var ws = Open();
            ws.Write("A.txt", "a");
            var job = new Job();
            var log = LogManager.GetClassLogger(typeof(SyncLibTests));
            // Local function that builds a handler for an A.txt event of the given side, kind and
            // node type, with no remote replica and a fresh node cache.
            ISyncHandler Handler(SyncPathType side, EventType type, NodeType node, bool revert = false) =>
                SyncHandlerFactory.Instance.CreateHandler(job, new CompareEvent(new Event("A.txt",
                    new ClientEventInfo("A.txt", type, node) { SyncType = side, Revert = revert })), ws.Replica, null, new SyncNodeCache(ws.RootNode), log);

            // Twelve combinations are checked. The class name is built from the side without
            // "Change", then the node type, then the event type; for example RemoteChange,
            // Directory, Deleted gives SyncLib.Client.Syncing.Remote.Directory.Deleted.
            foreach (var side in new[] { SyncPathType.LocalChange, SyncPathType.RemoteChange })
                foreach (var node in new[] { NodeType.File, NodeType.Directory })
                    foreach (var type in new[] { EventType.New, EventType.DataUpdated, EventType.Deleted })
                        Assert.Equal($"SyncLib.Client.Syncing.{side.ToString().Replace("Change", "")}.{node}.{type}", Handler(side, type, node).GetType().FullName);
            // A local change the server refused is reverted by the Revert handler of its kind.
            Assert.IsType<SyncLib.Client.Syncing.Local.Directory.RevertDeleted>(Handler(SyncPathType.LocalChange, EventType.Deleted, NodeType.Directory, revert: true));
            // Kinds without a handler class (a property change) give none; the executor reports them as failed paths.
            Assert.Null(Handler(SyncPathType.LocalChange, EventType.PropertiesUpdated, NodeType.File));

            // A remote file delete acts on the local workspace, where A.txt was written above.
            var delete = Handler(SyncPathType.RemoteChange, EventType.Deleted, NodeType.File);
            SyncHandleEventArgs done = null;
            // Subscribed before Run so the completion result is captured; done is read only after
            // Run has been awaited.
            delete.OnComplete += (s, e) => done = e;
            await delete.Run();
            Assert.Equal(SyncHandleResult.Success, done.Code);
            // Success means the local A.txt no longer exists.
            Assert.False(File.Exists(ws.P("A.txt").Absolute));
        }

        [Fact]
        public void A_later_change_of_a_path_merges_into_its_pending_event()
        {
            var ws = Open();
            ws.Write("A.txt", "a");
            ws.Write("B.txt", "b");
            // First batch: both files reported as new, giving two pending create events.
            Assert.True(ws.Indexer.IndexFilesystemEvents(new IFilesystemEvent[] { new FilesystemEvent(ws.P("A.txt"), FilesystemEventType.New), new FilesystemEvent(ws.P("B.txt"), FilesystemEventType.New) }));
            ws.Write("A.txt", "changed");
            File.Delete(ws.P("B.txt").Absolute);
            // Second batch, while those events are still pending: A.txt changed and B.txt deleted.
            Assert.True(ws.Indexer.IndexFilesystemEvents(new IFilesystemEvent[] { new FilesystemEvent(ws.P("A.txt"), FilesystemEventType.DataUpdated), new FilesystemEvent(ws.P("B.txt"), FilesystemEventType.Deleted) }));

            // A change over a pending create keeps the create, now both ways; a delete replaces it.
            var stored = ws.StoredEvents().OrderBy(e => e.Path).Select(e => (e.Path, e.EventType, e.SyncDirection)).ToList();
            // Directions are compared as the strings stored in the database.
            Assert.Equal(new[] { ("A.txt", "New", "Both"), ("B.txt", "Deleted", "UploadToClient") }, stored);
        }

        [Fact]
        public void A_local_and_a_remote_change_of_one_path_in_one_batch_are_both_stored()
        {
            var ws = Open();
            // One batch holding a local and a remote update of the same path.
            ws.Changes.HandleEvents(new List<Event> { Local("A.txt", EventType.DataUpdated), Remote("A.txt", EventType.DataUpdated) });

            // Both are kept as separate rows, one per side, and sorted here by their side names.
            Assert.Equal(new[] { "LocalChange", "RemoteChange" }, ws.StoredEvents().Select(e => e.SyncType).OrderBy(t => t));
        }

        [Fact]
        public void Deleting_events_recursively_from_the_root_returns_every_removed_event()
        {
            var ws = Open();
            ws.Changes.HandleEvents(new List<Event> { Local("Docs/A.txt", EventType.Create), Local("B.txt", EventType.Create) });

            // The empty path stands for the root, so events at every depth, including Docs/A.txt,
            // are removed.
            var deleted = ws.Changes.DeleteEventsRecursive("");

            // The returned list holds each removed event, and the store is empty afterwards.
            Assert.Equal(new[] { "B.txt", "Docs/A.txt" }, deleted.Select(e => e.Path).OrderBy(p => p));
            Assert.Empty(ws.StoredEvents());
        }

        [Fact]
        public void Index_work_saved_in_the_workspace_database_is_replayed_when_the_indexer_loads()
        {
            var ws = Open();
            ws.Write("A.txt", "a");
            // Queues the root path as pending index work in the database, with true as its second
            // argument, before the indexer loads.
            new PathsToIndex(ws.Db).Create(new IndexPath(ws.P(""), true));

            // Load returns before the queued work has finished.
            Assert.True(ws.Indexer.Load());

            // Polls every 50 ms for up to 20 seconds until a node appears, since the replay runs
            // in the background.
            var until = DateTime.Now.AddSeconds(20);
            while (ws.StoredNodes().Count == 0 && DateTime.Now < until)
                System.Threading.Thread.Sleep(50);
            Assert.Equal(new[] { "A.txt" }, ws.StoredNodes());
            // Once the work is replayed, the queued entry is removed from the database.
            Assert.Empty(new PathsToIndex(ws.Db).GetAll());
        }

        [Fact]
        public void The_event_supplier_gathers_the_local_events_and_nodes_under_a_path()
        {
            var ws = Open();
            ws.Write("Docs/A.txt", "a");
            ws.Write("B.txt", "b");
            // Both files exist on disk and have pending local create events.
            ws.Changes.HandleEvents(new List<Event> { Local("Docs/A.txt", EventType.Create), Local("B.txt", EventType.Create) });

            // Gathers from Docs only, so B.txt at the root is left out; the second argument, the
            // remote side, is null.
            var result = new SyncLib.Client.EventSupply.ClientEventSupplier(ws.Replica, null).GetRecursiveEventsFromPath(ws.P("Docs"));

            Assert.Equal("Docs/A.txt", Assert.Single(result.LocalEvents).Path);
            Assert.Equal("Docs/A.txt", Assert.Single(result.LocalNodes).Path.Relative);
            Assert.Empty(result.RemoteEvents); // no remote side given: nothing fetched
            Assert.Empty(result.RemoteNodes);
        }

        [Fact]
        public void A_gathered_local_file_node_is_kept_in_the_node_cache()
        {
            var ws = Open();
            ws.Write("Docs/A.txt", "a");
            ws.Changes.HandleEvents(new List<Event> { Local("Docs/A.txt", EventType.Create) });
            // Reuses the supplier to get a real local node for Docs/A.txt.
            var node = Assert.Single(new SyncLib.Client.EventSupply.ClientEventSupplier(ws.Replica, null).GetRecursiveEventsFromPath(ws.P("Docs")).LocalNodes);

            var cache = new NodeCache(ws.RootNode);
            // The same node is added under both locations, and each lookup below returns that very
            // instance.
            cache.Add(node.Path, node, NodeCache.NodeLocation.Local);
            cache.Add(node.Path, node, NodeCache.NodeLocation.Remote);

            Assert.Same(node, cache.GetLocalFile(node.Path));
            Assert.Same(node, cache.GetRemoteFile(node.Path));
        }

        [Fact]
        public void An_eta_update_raises_the_eta_event_and_a_state_update_the_status_event()
        {
            // No workspace is needed; only the handler's events are checked.
            var info = new SyncInfoHandler();
            var raised = new List<string>();
            info.EtaChanged += (s, e) => raised.Add("eta");
            info.SyncStatusChanged += (s, e) => raised.Add("status");

            info.UpdateEta(TimeSpan.FromSeconds(5));
            info.UpdateSyncState(TimeSpan.Zero);

            // Each update raises only its own event, in call order.
            Assert.Equal(new[] { "eta", "status" }, raised);
        }

        // The platform watcher (055 IFilesystemWatcher) the program's watcher factory would give.
        private class TestWatcher : IFilesystemWatcher
        {
            /// <summary>
            /// Raise and Start are the only members that do anything; Stop, Pauze, Flush and
            /// Dispose do nothing.
            /// </summary>
            public event EventHandler Started, Pauzed, Stopped;
            public event EventHandler<ErrorHandling.ErrorEventArgs> Error;
            public event EventHandler<FSChangeEventArgs> PathsChanged;
            public string Name => "test";
            public int MaxRetriesOnError { get; set; }
            /// <summary>
            /// Lets the test push a change as if the platform had reported it.
            /// </summary>
            public void Raise(IFilesystemEvent change) => PathsChanged?.Invoke(this, new FSChangeEventArgs(change));
            public void Start() => Started?.Invoke(this, EventArgs.Empty);
            public void Stop() { } public void Pauze() { } public void Flush() { } public void Dispose() { }
        }

        /// <summary>
        /// Wrapper under test with its watcher factory overridden, so it listens to the test
        /// watcher.
        /// </summary>
        private class Watching : SyncLib.FilesystemChanges.FileSystemWatcherWrapper
        {
            public readonly TestWatcher Watcher = new TestWatcher();
            public Watching(IClientLocalReplica replica) : base(replica, 0.05) { }
            /// <summary>
            /// Ignores name, root and buffer and always returns the same test watcher.
            /// </summary>
            protected override IFilesystemWatcher GetWatcher(string name, IPath rootPath, int buffer) => Watcher;
        }

        [Fact]
        public void Watched_changes_are_raised_and_changes_kept_from_a_cancelled_run_are_replayed_on_start()
        {
            var ws = Open();
            // A change saved from an earlier, cancelled run: Kept.txt deleted and marked as a
            // rename candidate.
            new SyncLib.FilesystemChanges.UnhandledFileSystemEvents(ws.Db).Create(new FilesystemEvent(ws.P("Kept.txt"), FilesystemEventType.Deleted, true));
            // Changes arrive through an event that may fire on another thread, so the blocking
            // collection lets the test wait for them with a timeout.
            var changes = new System.Collections.Concurrent.BlockingCollection<IFilesystemEvent>();
            using (var watching = new Watching(ws.Replica))
            {
                watching.PathsChanged += (s, e) => { foreach (var c in e.Changes) changes.Add(c); };
                // Initialize and Start must both succeed before changes are delivered.
                Assert.True(watching.Initialize());
                Assert.True(watching.Start());

                // The saved change is the first one raised, within 5 seconds, with its path, type
                // and rename flag intact.
                Assert.True(changes.TryTake(out var kept, 5000));
                Assert.Equal(("Kept.txt", FilesystemEventType.Deleted, true), (kept.Path.Relative, kept.EventType, kept.IsRenameCandidate));
                // Replaying the saved change removes it from its table.
                Assert.Empty(new SyncLib.FilesystemChanges.UnhandledFileSystemEvents(ws.Db).GetAll());

                // A live change from the watcher after start reaches the same subscriber.
                watching.Watcher.Raise(new FilesystemEvent(ws.P("New.txt"), FilesystemEventType.New));
                Assert.True(changes.TryTake(out var live, 5000));
                Assert.Equal("New.txt", live.Path.Relative);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task A_remote_new_file_is_downloaded_into_the_workspace_by_its_handler()
        {
            var ws = Open();
            // The other side: a folder replica serving its archive's files by FileDataRequest, over an in-memory connection.
            var serverRoot = Path.Combine(dir, "server");
            Directory.CreateDirectory(serverRoot);
            var serverDb = DBInfoFactory.Create("server");
            new ClientUnitOfWorkProvider(serverDb);
            // The server side is a folder replica over its own root and archive database; its
            // third argument is null.
            var server = new SyncTests.FolderReplica(serverRoot, new ClientArchive(new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(serverRoot)), "server", serverDb), null);
            File.WriteAllText(serverRoot + "/A.txt", "hello world");
            // Node for the served file, with its hash computed from the file on disk; its size,
            // times and hash are copied into the remote node below.
            var served = new ClientLocalFileNode(server.Root.Root, new FileSystem().FileInfo.FromFileName(serverRoot + "/A.txt")) { Hash = HashCalculator.CalculateHashForFile(serverRoot + "/A.txt") };
            server.Archive.AddFile(served);
            // Loads the message types from the assembly that holds FileDataRequest so both clients
            // can read them.
            new Messaging.MessageProvider().Load(new List<System.Reflection.AssemblyName> { typeof(Sync.Messaging.Messages.Action.Request.FileDataRequest).Assembly.GetName() });
            // Two pipe ends pointed at each other form the in-memory connection; each must know
            // the other before messages flow.
            var clientEnd = new SyncTests.PipeEnd();
            var serverEnd = new SyncTests.PipeEnd { Other = clientEnd };
            clientEnd.Other = serverEnd;
            // Both clients share one connection info with a fresh location id.
            var info = new Connection.Client.ConnectionInfo { LocationId = Guid.NewGuid() };
            var serverClient = new Messaging.Client.SyncClient(serverEnd) { ConnectionInfo = info };
            // Messages reaching the server end are passed to the message handler, which answers
            // the file data requests.
            serverClient.MessageReceived += async (c, m) => await Messaging.MessageHandler.Handle(c, m);
            // The client's remote replica uses the other end of the pipe, together with the
            // workspace replica and the name "ws".
            var remote = new ClientRemoteReplica(new Messaging.Client.SyncClient(clientEnd) { ConnectionInfo = info }, ws.Replica, "ws", null);
            // The global sync manager is initialized, then given a sync whose id is the remote
            // replica's SyncID, joining the server client to the folder replica with binary
            // transfer; this is how a request finds the server's files.
            Singleton<SyncManager>.Instance.Initialize(new ClientSyncList());
            Singleton<SyncManager>.Instance.Add(new Sync.Sync(remote.SyncID.ToString(), serverClient, server, null, false, Sync.Messaging.Enum.TransferType.Binary));

            // The remote node as the gatherer put it into the sync's node cache.
            var cache = new SyncNodeCache(ws.RootNode);
            // Node cache entry for the remote A.txt carrying the served file's metadata; the
            // handler reads the remote node from this cache.
            cache.AddRemote(new RemoteFileNode(ws.RootNode, new JsonNodeInfo { Path = "A.txt", Size = served.Size, Mtime = served.LastWriteTimeUtc, Ctime = served.CreationTimeUtc, Hash = served.Hash, Type = NodeType.File }, true));
            // RemoteChange with New on a file gives the remote new-file handler, this time with
            // the real remote replica.
            var handler = SyncHandlerFactory.Instance.CreateHandler(new Job(), new CompareEvent(new Event("A.txt",
                new ClientEventInfo("A.txt", EventType.New, NodeType.File) { SyncType = SyncPathType.RemoteChange })), ws.Replica, remote, cache, LogManager.GetClassLogger(typeof(SyncLibTests)));
            SyncHandleEventArgs done = null;
            handler.OnComplete += (s, e) => done = e;
            await handler.Run();

            Assert.Equal(SyncHandleResult.Success, done.Code);
            // The downloaded file holds the server's content.
            Assert.Equal("hello world", File.ReadAllText(ws.P("A.txt").Absolute));
        }
    }
}
