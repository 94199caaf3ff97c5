/*
 * Runs sync components on temporary local folders: a database-backed archive, its cached variant,
 * file downloads between replicas joined by an in-memory connection, a per-path error counter, and
 * directory deletion with an ignore filter. Small subclasses fill in the library's abstract parts.
 * FolderReplica hands file work to FileSystemHelper and node lookups to its archive, ServerSide is
 * the remote view a client downloads through, and PipeEnd delivers each send to its partner. The
 * constructor sets global path factories, registers DiskFileNode, loads request types and prepares
 * the database directory. Replica then builds each test's folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Connection;
using Connection.Client;
using DaldeNor;
using Ignores;
using IO;
using IO.Path;
using Logging.NLog;
using Messaging;
using Messaging.Client;
using Messaging.Enum;
using Sync;
using Sync.Archive;
using Sync.Messaging.Enum;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Client.DB;
using SyncLib.DB.Models;
using Unity;
using Unity.Injection;
using Xunit;
using IPath = IO.Path.IPath;
using FileSystem = System.IO.Abstractions.FileSystem;

namespace BelnoZo.Tests
{
    /// <summary>Sync (019 + 027), Sync.Archive (043) and the FileDataRequest action (039) on two local folders.</summary>
    public class SyncTests : IDisposable
    {
        // Stand-ins for the client layer's concrete classes: 067 ClientLocalFileNode, 048 ClientArchive,
        // 048 ClientLocalReplica, 048 ClientRemoteReplica, 007 ClientSyncList.
        public class DiskFileNode : LocalFileNode
        {
            /// <summary>
            /// Passes root and file info straight to LocalFileNode; this constructor shape matches
            /// the InjectionConstructor registered in the test constructor.
            /// </summary>
            public DiskFileNode(IRootNode root, IFileInfo info) : base(root, info) { }
        }

        private class WorkspaceArchive : Sync.Archive.Archive
        {
            private readonly DB.Data.Connection.ISqlLiteInfo db;
            public WorkspaceArchive(IRootNode root, DB.Data.Connection.ISqlLiteInfo db) : base(root, "ws") { this.db = db; }
            /// <summary>
            /// Each call opens a new WorkspaceUnitOfWork on the same database and ignores the name
            /// argument.
            /// </summary>
            protected override SyncLib.DB.UnitOfWork.IWorkspaceUnitOfWork GetUnitOfWork(string name) => new WorkspaceUnitOfWork(db);
        }

        private class CachedWorkspaceArchive : CachedArchive
        {
            private readonly DB.Data.Connection.ISqlLiteInfo db;
            public CachedWorkspaceArchive(IRootNode root, DB.Data.Connection.ISqlLiteInfo db) : base(root, "ws", 0) { this.db = db; }
            protected override SyncLib.DB.UnitOfWork.IWorkspaceUnitOfWork GetUnitOfWork(string name) => new WorkspaceUnitOfWork(db);
        }

        internal class FolderReplica : LocalReplica
        {
            private readonly FileSystemHelper files;
            /// <summary>
            /// The root node and the Mac path factory are both built on root, so relative paths
            /// from PathFactory resolve inside this folder.
            /// </summary>
            public FolderReplica(string root, IArchive archive, IIgnoreFilter filter)
                : base(archive, filter, new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(root)), new IO.filesystem.unix.mac.Path.MacPathFactory(root), new FileSystem(), null)
            {
                WorkspaceName = "ws";
                // The download tests check that this folder under the replica root is empty once a
                // download has finished or failed.
                TempDirectoryPath = root + "/.temp/";
                // The add, update, delete, read and directory overrides below all pass their work
                // to this helper.
                files = new FileSystemHelper(this, new FileSystem(), new AsyncFileWriterFactory());
            }
            public override Task AddFile(IFileNode node, TransferType type, IRemoteReplica remote) => files.AddFile(node, remote, type);
            public override Task UpdateFile(IFileNode node, TransferType type, IRemoteReplica remote) => files.UpdateFile(node, remote, type);
            public override ResponseCode Delete(IPath path, NodeType type) { files.Delete(path, type); return ResponseCode.Success; }
            public override byte[] GetFile(IFileNode node, long start, long end) => files.GetFile(node, start, end);
            public override void AddDirectory(IDirectoryNode node) => files.AddDirectory(node);
            /// <summary>
            /// Node lookups are answered from the archive, not from the disk.
            /// </summary>
            public override bool TryGetNode(IPath path, out INodeInfo node) => Archive.TryGetNode(path, out node);
            public override bool TryGetFileNode(IPath path, out IFileNode node) => Archive.TryGetFileNode(path, out node);
            public override bool TryGetDirectoryNode(IPath path, out IDirectoryNode node) => Archive.TryGetDirectoryNode(path, out node);
            /// <summary>
            /// These members throw NotSupportedException, so a test path that needs them fails at
            /// once instead of silently doing nothing.
            /// </summary>
            public override Tuple<bool, string, TransferType> SyncRequest() => throw new NotSupportedException();
            public override Task UpdateFileRsync(IFileNode node, IRemoteReplica remote, DeltaSync.DornevioFile.BraberiaFileDelta delta) => throw new NotSupportedException();
            public override void LogSyncInfo(string info) { }
            public override void LogError(string info, Exception ex) { }
            public override List<string> GetAccounts() => new List<string>();
            public override void CreateParentsForNode(IPath path, bool skipNodeCreation = false) => throw new NotSupportedException();
            public override bool ResetIndex() => throw new NotSupportedException();
            public override bool IsIndexed() => true;
            public override void GetNodes(List<IPath> paths, out List<INodeInfo> found, out Dictionary<IPath, ResponseCode> errors) => Archive.GetNodes(paths, out found, out errors);
            public override List<INodeInfo> GetChildNodes(IPath path) => throw new NotSupportedException();
            public override List<INodeInfo> GetChildNodes(List<IPath> paths) => throw new NotSupportedException();
            public override void EventHandled(Event @event) { }
            /// <summary>
            /// Cancellation is confirmed at once, since there is nothing to stop.
            /// </summary>
            protected override void DoCancel(ConfirmCancel confirm, CancellationInfo info) => confirm.Confirm();
        }

        private class ServerSide : RemoteReplica
        {
            /// <summary>
            /// The workspace is "ws", as in FolderReplica, and syncId is the id Connect registers
            /// the serving Sync under.
            /// </summary>
            public ServerSide(ISyncClient client, ILocalReplica local, Guid syncId) : base(client, local, "ws", syncId) { }
            public override void GetNodes(List<IPath> paths, out List<INodeInfo> found, out Dictionary<IPath, ResponseCode> errors) => throw new NotSupportedException();
            public override List<INodeInfo> GetChildNodes(IPath path) => throw new NotSupportedException();
            public override List<INodeInfo> GetChildNodes(List<IPath> paths) => throw new NotSupportedException();
            /// <summary>
            /// Resuming a partial download is never allowed for any file.
            /// </summary>
            public override bool FileResumeAllowed(IFileNode node, string hash, long size, DateTime created) => false;
            protected override void DoCancel(ConfirmCancel confirm, CancellationInfo info) => confirm.Confirm();
        }

        private class Syncs : SyncList
        {
            /// <summary>
            /// Disconnects are ignored; a PipeEnd never closes.
            /// </summary>
            protected override void HandleDisconnect(ISync sync) { }
        }

        /// <summary>One end of an in-memory connection: what it sends, the other end receives.</summary>
        internal class PipeEnd : IClientConnection
        {
            /// <summary>
            /// Other must be set on both ends before anything is sent; Connect links them.
            /// </summary>
            public PipeEnd Other;
            public Guid ID { get; } = Guid.NewGuid();
            public IPAddress IP => IPAddress.Loopback;
            public event Connection.ConnectionHandler Connected;
            public event DisconnectedEventHandler Disconnected;
            public event DataTransfer DataReceived;
            public event ConnectionError Error;
            public ConnectionStatus GetStatus() => ConnectionStatus.Open;
            public void Close() { }
            public void Connect(ConnectionInfo connectionInfo) { }
            /// <summary>
            /// Delivery runs on a thread-pool task, so Send returns before the other end handles
            /// the bytes, and replies arrive on another thread.
            /// </summary>
            public void Send(byte[] data) => Task.Run(() => Other.DataReceived?.Invoke(Other, data));
        }

        /// <summary>
        /// A per-instance temp folder holds every replica folder and database of one test.
        /// </summary>
        private readonly string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));

        public SyncTests()
        {
            Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            // The path factories are global, so they are set before any path is created.
            GlobalPathFactory.SetFactories(new IO.filesystem.unix.mac.Path.MacRootlessPathFactory(), new IO.filesystem.unix.mac.Path.MacRelativePathFactory()); // as the macOS start (056 MainClass)
            // Registers DiskFileNode under "node_info" so that the container can build local file
            // nodes from a root node and a file info.
            SynclibContainer.Get().RegisterType<ILocalFileNode, DiskFileNode>("node_info", new InjectionConstructor(typeof(IRootNode), typeof(IFileInfo)));
            new MessageProvider().Load(new List<AssemblyName> { typeof(Sync.Messaging.Messages.Action.Request.FileDataRequest).Assembly.GetName() });
            Directory.CreateDirectory(dir);
            // Database files of every replica created by Replica go into dir.
            DBInfoFactory.Init(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Creates folder dir/name and a database of the same name, then a FolderReplica whose
        /// archive stores its nodes in that database.
        /// </summary>
        private FolderReplica Replica(string name, IIgnoreFilter filter = null)
        {
            var root = System.IO.Path.Combine(dir, name);
            Directory.CreateDirectory(root);
            var db = DBInfoFactory.Create(name);
            // The provider is constructed for its effect on the database described by db; the
            // instance itself is not kept.
            new ClientUnitOfWorkProvider(db);
            return new FolderReplica(root, new WorkspaceArchive(new LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(root)), db), filter);
        }

        /// <summary>
        /// Creates missing parent folders, writes the text and returns a DiskFileNode whose hash is
        /// computed from the written file.
        /// </summary>
        private static DiskFileNode Write(LocalReplica replica, string relative, string text)
        {
            var path = replica.PathFactory.CreateFromRelativePath(relative);
            Directory.CreateDirectory(path.Parent.Absolute);
            File.WriteAllText(path.Absolute, text);
            return new DiskFileNode(replica.Root.Root, new FileSystem().FileInfo.FromFileName(path.Absolute)) { Hash = HashCalculator.CalculateHashForFile(path.Absolute) };
        }

        [Fact]
        public void Archive_stores_file_and_directory_nodes_and_reads_them_back()
        {
            var replica = Replica("a");
            var file = Write(replica, "Docs/A.txt", "hello");
            var archive = replica.Archive;
            // The Docs directory node is stored before the file inside it.
            Assert.True(archive.AddDirectory(new LocalDirectoryNode(replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(file.Path.Parent.Absolute))));
            Assert.True(archive.AddFile(file));

            // The lowercased "docs/a.txt" finds the node stored as "Docs/A.txt". It returns with
            // its stored spelling, size 5 for "hello" and the file's hash.
            Assert.True(archive.TryGetFileNode(replica.PathFactory.CreateFromRelativePath("docs/a.txt"), out var stored));
            Assert.Equal(("Docs/A.txt", 5L, file.Hash), (stored.Path.Relative, stored.Size, stored.Hash));
            Assert.Equal(1, archive.GetDirectoryChildCount(file.Path.Parent));
            // Two nodes: the directory Docs and the file A.txt.
            Assert.Equal(2, archive.Count());

            // Removing the directory also removes the file below it.
            Assert.True(archive.RemoveDirectory(file.Path.Parent));
            Assert.False(archive.TryGetNode(file.Path, out _));
            // A rename of a path the archive does not hold is refused, not thrown.
            Assert.False(archive.RenameFile(file.Path, replica.PathFactory.CreateFromRelativePath("b.txt")));
        }

        [Fact]
        public void Cached_archive_loads_the_stored_nodes_and_answers_from_its_cache()
        {
            var replica = Replica("c");
            var a = Write(replica, "Docs/A.txt", "a");
            var b = Write(replica, "Docs/Sub/B.txt", "bb");
            // The nodes are written to database "c" through the plain archive; the cached archive
            // built next opens the same database.
            replica.Archive.AddFiles(new IFileNode[] { a, b });
            var cached = new CachedWorkspaceArchive(replica.Root.Root, DBInfoFactory.Create("c"));
            Assert.False(cached.TryGetFileNode(a.Path, out _)); // nothing is read before Load

            LoadedEventArgs loaded = null;
            // Loaded is raised once loading ends, and its Exception is null on success.
            cached.Loaded += (s, e) => loaded = e;
            cached.Load();
            Assert.True(cached.IsLoaded);
            Assert.Null(loaded.Exception);
            // LoadingState holds a single entry, in state Loaded.
            Assert.Equal(LoadState.Loaded, Assert.Single(cached.LoadingState).State);
            Assert.True(cached.TryGetFileNode(b.Path, out var stored));
            Assert.Equal(2L, stored.Size);
            // B.txt lies below Docs/Sub, and Docs reports one child.
            Assert.Equal(1, cached.GetDirectoryChildCount(a.Path.Parent));

            // Removing a directory drops the nodes below it from the cache, not its sibling.
            Assert.True(cached.RemoveDirectory(b.Path.Parent));
            Assert.False(cached.TryGetFileNode(b.Path, out _));
            Assert.True(cached.TryGetFileNode(a.Path, out _));

            // A renamed file is found at its new path only.
            var renamed = replica.PathFactory.CreateFromRelativePath("Docs/C.txt");
            Assert.True(cached.RenameFile(a.Path, renamed));
            Assert.False(cached.TryGetFileNode(a.Path, out _));
            Assert.True(cached.TryGetFileNode(renamed, out var moved));
            Assert.Equal("Docs/C.txt", moved.Path.Relative);
        }

        /// <summary>
        /// Wires a download path. The client end's requests reach the serving end's SyncClient,
        /// which hands them to MessageHandler. The Sync registered under syncId ties those requests
        /// to the serving replica. The downloading replica gets its own folder, "client".
        /// </summary>
        private (FolderReplica client, ServerSide remote) Connect(FolderReplica server, Guid syncId)
        {
            var clientEnd = new PipeEnd();
            // The two ends are cross-linked before either SyncClient is created.
            var serverEnd = new PipeEnd { Other = clientEnd };
            clientEnd.Other = serverEnd;
            // Both SyncClients share one ConnectionInfo and therefore one LocationId.
            var info = new ConnectionInfo { LocationId = Guid.NewGuid() };
            var serverClient = new SyncClient(serverEnd) { ConnectionInfo = info };
            serverClient.MessageReceived += async (c, m) => await MessageHandler.Handle(c, m);
            // SyncManager is a process-wide singleton and is initialised with a new Syncs list on
            // every call.
            Singleton<SyncManager>.Instance.Initialize(new Syncs());
            // The serving replica is registered under syncId's string form, the same id the
            // ServerSide requests carry.
            Singleton<SyncManager>.Instance.Add(new Sync.Sync(syncId.ToString(), serverClient, server, null, false, TransferType.Binary));
            var client = Replica("client");
            // ServerSide sends through the client end, so its requests arrive at the serving end.
            return (client, new ServerSide(new SyncClient(clientEnd) { ConnectionInfo = info }, client, syncId));
        }

        /// <summary>
        /// Builds the node as the other side would announce it: served's relative path, size and
        /// times, but with a hash chosen by the caller that the download is checked against.
        /// </summary>
        private static IFileNode Announced(LocalReplica client, IFileNode served, string hash) =>
            new RemoteFileNode(client.Root.Root, new JsonNodeInfo { Path = served.Path.Relative, Size = served.Size, Mtime = served.LastWriteTimeUtc, Ctime = served.CreationTimeUtc, Hash = hash, Type = NodeType.File }, true);

        [Fact]
        public async Task Local_replica_downloads_a_file_the_other_side_serves_by_FileDataRequest()
        {
            var server = Replica("server");
            var served = Write(server, "Docs/A.txt", "hello world");
            server.Archive.AddFile(served);
            var (client, remote) = Connect(server, Guid.NewGuid());

            // AddFile pulls the bytes from the serving replica through remote and writes them into
            // the client's folder.
            await client.AddFile(Announced(client, served, served.Hash), TransferType.Binary, remote);

            var target = client.PathFactory.CreateFromRelativePath("Docs/A.txt").Absolute;
            Assert.Equal("hello world", File.ReadAllText(target));
            // The downloaded file's write time is set to the announced mtime and is compared in
            // whole Unix seconds.
            Assert.Equal(served.LastWriteTimeUtc, (int)UnixTimeStamp.DateTimeToUnixTime(File.GetLastWriteTimeUtc(target)));
            // The temporary file used during the download is gone afterwards.
            Assert.Empty(Directory.GetFiles(client.TempDirectoryPath));
        }

        [Fact]
        public async Task Download_that_does_not_match_the_announced_hash_fails_and_files_are_served_only_from_the_workspace()
        {
            var server = Replica("server");
            var served = Write(server, "A.txt", "hello world");
            server.Archive.AddFile(served);
            var (client, remote) = Connect(server, Guid.NewGuid());

            // A hash that does not match the content makes the download fail with
            // VerificationFailed, and neither the target nor a temp file is left behind.
            var error = await Assert.ThrowsAsync<SyncException>(() => client.AddFile(Announced(client, served, "0123456789abcdef"), TransferType.Binary, remote));
            Assert.Equal(ResponseCode.VerificationFailed, error.Code);
            Assert.False(File.Exists(client.PathFactory.CreateFromRelativePath("A.txt").Absolute));
            Assert.Empty(Directory.GetFiles(client.TempDirectoryPath));

            // A file the serving side's archive does not know is not served.
            var unknown = Announced(client, Write(Replica("other"), "B.txt", "x"), "");
            Assert.Equal(ResponseCode.Error, (await Assert.ThrowsAsync<SyncException>(() => client.AddFile(unknown, TransferType.Binary, remote))).Code);
            // A path leaving the workspace is refused before anything is looked up or read.
            var outside = new Sync.Messaging.Messages.Request.FileDataRequest(remote.SyncID, "../server/A.txt", 0, 5, "ws");
            var refused = await Assert.ThrowsAsync<SyncException>(() => remote.Client.Request<Sync.Messaging.Messages.Response.FileDataRequest>(outside));
            Assert.Equal(ResponseCode.RefusedDeniedPath, refused.Code);
        }

        [Fact]
        public void Sync_errors_are_counted_per_path_code_and_direction()
        {
            var errors = new SyncErrors(null, null);
            var a = IO.filesystem.unix.mac.Path.MacPath.CreateFromRelativePath("/r", "A.txt");
            errors.AddError(a, ResponseCode.ParentNotFound, true);
            // "a.TXT" differs from "A.txt" only in case and counts under the same path, so local
            // ParentNotFound reaches 2. The bool picks the side: true is local, false is remote.
            errors.AddError(IO.filesystem.unix.mac.Path.MacPath.CreateFromRelativePath("/r", "a.TXT"), ResponseCode.ParentNotFound, true);
            errors.AddError(a, ResponseCode.Locked, false);

            var (local, remote) = errors.GetErrorCodesForPath(a);
            Assert.Equal(2, local[ResponseCode.ParentNotFound]);
            Assert.Equal(ResponseCode.Locked, Assert.Single(remote.Keys));
            // ParentNotFound was only recorded as local, and both spellings count as a single
            // path.
            var (localPaths, remotePaths) = errors.GetPathsForError(ResponseCode.ParentNotFound);
            Assert.Single(localPaths);
            Assert.Empty(remotePaths);

            // RemoveError clears the path's local errors, removing every ParentNotFound entry
            // while the remote Locked error stays.
            Assert.True(errors.RemoveError(a, true));
            Assert.False(errors.ContainsErrorCode(ResponseCode.ParentNotFound));
            Assert.Equal(1, errors.GetErrorCountForPath(a, ResponseCode.Locked));
        }

        [Fact]
        public void Deleting_a_folder_removes_it_when_only_ignored_entries_are_left_and_refuses_otherwise()
        {
            // The filter ignores entries whose names end in .DS_Store.
            var replica = Replica("d", new IgnoreFilter(new List<string> { @"\.DS_Store$" }, new List<string>()));
            Write(replica, "Old/.DS_Store", "");
            Write(replica, "Kept/A.txt", "a");

            // Old holds only an ignored file, so deleting the directory removes it together with
            // that file.
            replica.Delete(replica.PathFactory.CreateFromRelativePath("Old"), NodeType.Directory);
            Assert.False(Directory.Exists(replica.PathFactory.CreateFromRelativePath("Old").Absolute));

            var kept = replica.PathFactory.CreateFromRelativePath("Kept");
            // Kept holds A.txt, which is not ignored, so the directory delete is refused with
            // DirectoryNotEmpty, while deleting the file itself succeeds.
            var error = Assert.Throws<SyncException>(() => replica.Delete(kept, NodeType.Directory));
            Assert.Equal(ResponseCode.DirectoryNotEmpty, error.Code);
            replica.Delete(replica.PathFactory.CreateFromRelativePath("Kept/A.txt"), NodeType.File);
            Assert.False(File.Exists(kept.Absolute + "/A.txt"));
        }
    }
}
