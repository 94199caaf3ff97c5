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
    public class SyncLibTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "slib-" + Guid.NewGuid().ToString("N"));

        public SyncLibTests()
        {
            LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            GlobalPathFactory.SetFactories(new RootedPathFactory(), null);
            SynclibContainer.Get().RegisterType<ILocalFileNode, ClientLocalFileNode>("node_info", new InjectionConstructor(typeof(IRootNode), typeof(System.IO.Abstractions.IFileInfo)));
            Directory.CreateDirectory(Path.Combine(dir, "ws"));
            DBInfoFactory.Init(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private class NoAccounts : IAccountIDProvider
        {
            public IEnumerable<Guid> GetLoggedOnAccountIDs() => new[] { Guid.Empty };
            public IEnumerable<Guid> GetLoggedOffAccountIDs() => new Guid[0];
        }

        private class WorkspaceSettings : ReplicaSettings
        {
            private readonly DB.Data.Connection.ISqlLiteInfo db;
            public WorkspaceSettings(DB.Data.Connection.ISqlLiteInfo db) : base("ws") { this.db = db; }
            protected override SyncLib.DB.UnitOfWork.IBaseUnitOfWork GetUnitOfWork(string name) => new ClientUnitOfWork(db);
        }

        /// <summary>One workspace as ReplicaManager builds it: archive database, stores, indexer, local replica.</summary>
        private class Workspace
        {
            public string Root;
            public DB.Data.Connection.ISqlLiteInfo Db;
            public ClientUnitOfWorkProvider Provider;
            public LocalRootNode RootNode;
            public RootedPathFactory Paths;
            public IClientArchive Archive;
            public CachedClientReplicaEvents Events;
            public ClientReplicaChanges Changes;
            public Indexer Indexer;
            public ClientLocalReplica Replica;

            public IPath P(string relative) => Paths.CreateFromRelativePath(relative);

            public void Write(string relative, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(P(relative).Absolute));
                File.WriteAllText(P(relative).Absolute, text);
            }

            public List<string> StoredNodes()
            {
                using (var uow = Provider.Get())
                    return uow.Nodes.GetAll().Select(n => n.Path).OrderBy(p => p).ToList();
            }

            public List<Event> StoredEvents()
            {
                using (var uow = Provider.Get())
                    return uow.Events.GetAll().ToList();
            }
        }

        private Workspace Open(IIgnoreFilter filter = null)
        {
            filter = filter ?? new IgnoreFilter(new List<string>(), new List<string>());
            var ws = new Workspace { Root = Path.Combine(dir, "ws"), Db = DBInfoFactory.Create("ws") };
            ws.Provider = new ClientUnitOfWorkProvider(ws.Db);
            ws.RootNode = new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(ws.Root));
            ws.Paths = new RootedPathFactory(ws.Root);
            ws.Archive = new ClientHybridArchive(ws.RootNode, "ws", ws.Db);
            ws.Events = new CachedClientReplicaEvents(ws.Provider);
            ws.Changes = new ClientReplicaChanges(ws.Events, filter, new IgnoredEvents(ws.Provider), new UnhandledEvents(ws.Provider), "ws");
            var fsActions = new FilesystemActionsNew(ws.RootNode, new FileSystem(), ws.Paths);
            var logs = new LogGroup();
            ws.Indexer = new Indexer(logs, ws.RootNode, ws.Archive, "ws", new ClientIndexInfo(ws.Db), filter, ws.Paths,
                new PathsToIndex(ws.Db), ws.Changes, ws.Db, fsActions);
            var initializer = new ClientLocalReplicaInitializer
            {
                LocationId = Guid.NewGuid(), Root = new FileSystem().DirectoryInfo.FromDirectoryName(ws.Root), WorkspaceName = "ws",
                Info = ws.Db, Filter = filter, TempDirectoryPath = ws.Root + "/.Sync/",
            };
            ws.Replica = new ClientLocalReplica(initializer, ws.Archive, ws.RootNode, ws.Paths, new FileSystem(), fsActions, ws.Events, ws.Changes,
                new PathPermissionUpdater("ws", null, new NoAccounts(), 2), new ProgressProvider(), new IndexProvider(ws.Indexer),
                new WorkspaceSettings(ws.Db), new NoAccounts(), logs);
            ws.Replica.InitialiseFileSystemActions();
            return ws;
        }

        [Fact]
        public void A_local_folder_is_indexed_into_its_archive_database()
        {
            var ws = Open(new IgnoreFilter(new List<string> { @"\.tmp$" }, new List<string>()));
            ws.Write("A.txt", "a");
            ws.Write("Sub/B.txt", "bb");
            ws.Write("Sub/skip.tmp", "x");

            Assert.True(ws.Indexer.Index());

            Assert.Equal(new[] { "A.txt", "Sub", "Sub/B.txt" }, ws.StoredNodes());
            Assert.True(ws.Indexer.IsIndexed());
            Assert.True(ws.Archive.TryGetFileNode(ws.P("sub/b.txt"), out var stored));
            Assert.Equal(2L, stored.Size);
        }
    }
}
