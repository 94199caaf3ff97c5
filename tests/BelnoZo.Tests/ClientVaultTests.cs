/*
 * Builds a DashboardVault over a temporary folder, with its own archive database, indexer, replica
 * and ignore filter. The tests check how indexing and offline-change scans update the archive and
 * raise the vault's StartSync event. The constructor wires every part to one database info and one
 * path factory, so the indexer, replica and vault all see the same nodes and events. syncRequests
 * counts StartSync raises and is the main signal the tests read. Each instance uses a fresh folder
 * and workspace name, and Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AccessControl;
using AccessControl.Client.Path;
using Client.Ignores;
using Client.Vault.Dashboard;
using Ignores;
using IO;
using IO.Path;
using Logging;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Archive;
using SyncLib.Client;
using SyncLib.Client.DB;
using SyncLib.Client.Node;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.DB.Indexing;
using SyncLib.FileSystem;
using SyncLib.Index.Data;
using SyncLib.Indexing;
using Unity;
using Unity.Injection;
using Xunit;
using FileSystem = System.IO.Abstractions.FileSystem;

namespace BelnoZo.Tests
{
    /// <summary>
    /// Client.Vault (062) and Client.Vault.Dashboard (053): the dashboard vault over a local folder, its archive
    /// database, indexer and replica, built the way 068 WorkspaceTask and 065 ReplicaManager build them.
    /// </summary>
    [Collection("ClientDatabases")]
    public class ClientVaultTests : IDisposable
    {
        /// <summary>
        /// The temporary parent folder. The database info is created here, and the synced root is a
        /// child folder named after the workspace.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vault-" + Guid.NewGuid().ToString("N"));
        private readonly string name = "vault-" + Guid.NewGuid().ToString("N");
        private readonly string root;
        private readonly ClientUnitOfWorkProvider provider;
        private readonly IPathFactory paths;
        private readonly Indexer indexer;
        private readonly DashboardVault vault;
        private int syncRequests;

        /// <summary>
        /// Reports one logged-on id, Guid.Empty, and no logged-off ids.
        /// </summary>
        private class NoAccounts : IAccountIDProvider
        {
            public IEnumerable<Guid> GetLoggedOnAccountIDs() => new[] { Guid.Empty };
            public IEnumerable<Guid> GetLoggedOffAccountIDs() => new Guid[0];
        }

        /// <summary>
        /// Gives the replica settings a unit of work on the test's database, whatever name is asked
        /// for.
        /// </summary>
        private class WorkspaceSettings : ReplicaSettings
        {
            private readonly DB.Data.Connection.ISqlLiteInfo db;
            public WorkspaceSettings(string name, DB.Data.Connection.ISqlLiteInfo db) : base(name) { this.db = db; }
            protected override SyncLib.DB.UnitOfWork.IBaseUnitOfWork GetUnitOfWork(string name) => new ClientUnitOfWork(db);
        }

        public ClientVaultTests()
        {
            ClientHome.Use();
            GlobalPathFactory.SetFactories(new IO.filesystem.unix.mac.Path.MacRootlessPathFactory(), new IO.filesystem.unix.mac.Path.MacRelativePathFactory()); // as the macOS start (056 MainClass)
            // Registers the node type under "node_info", with a two-argument constructor, in the
            // shared SynclibContainer.
            SynclibContainer.Get().RegisterType<ILocalFileNode, ClientLocalFileNode>("node_info", new InjectionConstructor(typeof(IRootNode), typeof(System.IO.Abstractions.IFileInfo)));
            root = Path.Combine(dir, name);
            Directory.CreateDirectory(root);
            // The database files go under dir, so Dispose removes them together with the synced
            // folder.
            DBInfoFactory.Init(dir);
            using (var uow = new DB.Client.UoW.ClientRoamingUnitOfWork())
            {
                uow.Workspaces.CreateWorkspace(Guid.NewGuid(), name, "Vault"); // the ignores live on the workspace row
                uow.Complete();
            }

            var ignores = new ClientIgnores(name, new SystemIgnores());
            var filter = new IgnoreFilter(ignores.GetSystemIgnorePatterns().ToList(), ignores.GetUserIgnorePatterns().ToList());
            // One database info serves the archive, the index info, the event stores, the indexer
            // and the replica.
            var db = DBInfoFactory.Create(name);
            provider = new ClientUnitOfWorkProvider(db);
            var rootNode = new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(root));
            paths = new IO.filesystem.unix.mac.Path.MacPathFactory(root);
            var archive = new ClientHybridArchive(rootNode, name, db);
            var events = new CachedClientReplicaEvents(provider);
            var changes = new ClientReplicaChanges(events, filter, new IgnoredEvents(provider), new UnhandledEvents(provider), name);
            var fsActions = new FilesystemActionsNew(rootNode, new FileSystem(), paths);
            var logs = new LogGroup();
            logs.Add(Logging.Targets.LogTargets.ApplicationLog, LogManager.GetClassLogger(typeof(ClientVaultTests)));
            indexer = new Indexer(logs, rootNode, archive, name, new ClientIndexInfo(db), filter, paths, new PathsToIndex(db), changes, db, fsActions);
            var initializer = new ClientLocalReplicaInitializer
            {
                LocationId = Guid.NewGuid(), Root = new FileSystem().DirectoryInfo.FromDirectoryName(root), WorkspaceName = name,
                Info = db, Filter = filter, TempDirectoryPath = root + "/.Sync/",
            };
            var replica = new ClientLocalReplica(initializer, archive, rootNode, paths, new FileSystem(), fsActions, events, changes,
                new PathPermissionUpdater(name, null, new NoAccounts(), 2), new ProgressProvider(), new IndexProvider(indexer),
                new WorkspaceSettings(name, db), new NoAccounts(), logs);
            replica.InitialiseFileSystemActions();

            vault = new DashboardVault(new Vault.VaultDescriptor { Name = name, Label = "Vault", Logs = logs }, replica, null, root,
                Guid.NewGuid().ToString(), "1.0", "http://127.0.0.1:1/storage/api.php", ignores, indexer);
            // Every StartSync raise increments syncRequests. The tests compare the count before
            // and after each step.
            vault.StartSync += (s, e) => syncRequests++;
        }

        public void Dispose()
        {
            // An IOException while deleting is ignored, so cleanup cannot fail a test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Creates the parent folders first, which a path such as "Sub/B.txt" needs.
        /// </summary>
        private void Write(string relative, string text)
        {
            var path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void OfflineChangesAreTakenIntoTheArchiveAndQueuedForUpload()
        {
            Write("A.txt", "a");
            Write("Sub/B.txt", "bb");
            Write("Same.txt", "s");
            // The first full index records three files and the Sub folder in the archive.
            Assert.True(indexer.Index());
            var requestsAfterIndex = syncRequests;

            // While the program was not running: one file changed, one removed, one added.
            Write("A.txt", "changed");
            File.Delete(Path.Combine(root, "Sub/B.txt"));
            Write("C.txt", "c");
            vault.CheckOfflineChanges();

            using (var uow = provider.Get())
            {
                // After the scan A.txt is kept, C.txt is added and Sub/B.txt is gone. The Sub
                // folder stays listed even though it is now empty.
                Assert.Equal(new[] { "A.txt", "C.txt", "Same.txt", "Sub" }, uow.Nodes.GetAll().Select(n => n.Path).OrderBy(p => p));
                var events = uow.Events.GetAll().OrderBy(e => e.Path).ToList();
                // Each change is stored as the watcher stores it, under the names its handler is found by
                // (SyncHandlerFactory: Local.File.DataUpdated, ...): a pending local change to upload.
                Assert.Equal(new[] { "A.txt DataUpdated", "C.txt New", "Sub/B.txt Deleted" }, events.Select(e => e.Path + " " + e.EventType));
                Assert.All(events, e => Assert.Equal("LocalChange UploadToClient None", e.SyncType + " " + e.SyncDirection + " " + e.SyncStatus));
            }
            // The whole scan raises one sync request, not one for each change.
            Assert.Equal(requestsAfterIndex + 1, syncRequests); // the checked changes ask the dashboard for a sync
        }

        [Fact]
        public void AFileChangedOfflineIsStoredInTheArchiveWithItsNewSize()
        {
            Write("A.txt", "a");
            Assert.True(indexer.Index());
            Write("A.txt", "changed");
            Write("C.txt", "c"); // more entries on disk than in the archive
            vault.CheckOfflineChanges();

            using (var uow = provider.Get())
                Assert.Equal(7L, uow.Nodes.GetAll().Single(n => n.Path == "A.txt").Size);
        }

        [Fact]
        public void AFailedScanFallsBackToAFullIndexAndStillAsksForASync()
        {
            Write("Sub/B.txt", "b");
            Assert.True(indexer.Index());
            Directory.Delete(Path.Combine(root, "Sub"), true);
            Write("Sub", "now a file"); // the archive's folder is a file on disk: its children cannot be listed
            vault.CheckOfflineChanges();
            // The indexer reads the fallback as not indexed and asks for a full (slow) index.
            Assert.False(indexer.IsIndexed());
            Assert.Equal((true, IndexType.Slow), indexer.GetPreferedIndexMethod());
            // The one request comes from the fallback. The first Index raised none, as the next
            // test also shows.
            Assert.Equal(1, syncRequests);
        }

        [Fact]
        public void OnlyAnIndexThatIsNotCompleteAsksForASync()
        {
            Write("A.txt", "a");
            Assert.True(indexer.Index());
            Assert.Equal(0, syncRequests);

            Write("A.txt", "changed");
            // Indexing one changed path raises a sync, while the full index above raised none.
            Assert.True(indexer.IndexPath(paths.CreateFromRelativePath("A.txt")));
            Assert.Equal(1, syncRequests);
        }

        [Fact]
        public async System.Threading.Tasks.Task TheDashboardIsAskedToSyncAndSigningOutStopsIndexing()
        {
            vault.Sync("tray", "manual sync"); // the dashboard vault does not sync itself
            Assert.Equal(1, syncRequests);

            // Close(false) leaves the indexer's token uncancelled. Only Close(true), which signs
            // out, cancels it.
            await vault.Close(false);
            Assert.False(indexer.IsTokeCancelled);
            await vault.Close(true);
            Assert.True(indexer.IsTokeCancelled);
        }
    }
}
