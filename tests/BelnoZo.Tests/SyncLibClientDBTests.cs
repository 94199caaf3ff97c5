/*
 * Exercises the per-workspace archive database through ClientUnitOfWorkProvider. Nodes are added
 * and read back by lowercased path key, and directory trees are deleted without touching siblings.
 * Sync events are created, merged per path, moved to another status and cleared. Each test
 * instance gets its own temp directory, which DBInfoFactory.Init points the database files at
 * before the provider for workspace "Docs" is built. Dispose deletes that directory.
 */
using System;
using System.IO;
using System.Linq;
using IO;
using SyncLib.Client.DB;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using Xunit;

namespace BelnoZo.Tests
{
    // The per-workspace archive database (052 over 104), created the way ReplicaManager does it.
    public class SyncLibClientDBTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder per test instance keeps repeated or parallel runs from sharing
        /// a database file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sdb-" + Guid.NewGuid().ToString("N"));
        private readonly ClientUnitOfWorkProvider provider;

        public SyncLibClientDBTests()
        {
            Directory.CreateDirectory(dir);
            // Init runs before Create, and the first test expects the database file Docs.db inside
            // dir.
            DBInfoFactory.Init(dir);
            provider = new ClientUnitOfWorkProvider(DBInfoFactory.Create("Docs"));
        }

        public void Dispose()
        {
            // An IOException during cleanup is swallowed, so a file still held open does not fail
            // the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// PathKey and ParentKey are the lowercased Path and Parent, and lookups use these keys:
        /// "Sub/A.txt" is found by "sub/a.txt" and counted under parent key "sub".
        /// </summary>
        private static Node NodeAt(string path, string parent) =>
            new Node { WorkspaceName = "Docs", Path = path, PathKey = path.ToLower(), Parent = parent, ParentKey = parent.ToLower(), Type = "File", Size = 5, Hash = "h1" };

        /// <summary>
        /// Every event built here goes client-to-server. The last test shows what Create does with
        /// an info that is not a ClientEventInfo.
        /// </summary>
        private static ClientEventInfo Local(string path, EventType type, bool highPriority = false) =>
            new ClientEventInfo(path, type, NodeType.File) { SyncDirection = SyncDirection.ClientToServer, HighPriority = highPriority };

        [Fact]
        public void Workspace_database_is_created_and_a_node_is_read_back_by_path_key()
        {
            using (var uow = provider.Get())
            {
                uow.Nodes.Add(NodeAt("Sub/A.txt", "Sub"));
                uow.Complete();
            }

            Assert.True(File.Exists(Path.Combine(dir, "Docs.db")));
            using (var uow = provider.Get())
            {
                var node = uow.Nodes.GetByPathKey("sub/a.txt", "Docs");
                Assert.Equal("Sub/A.txt", node.Path);
                Assert.Equal(5, node.Size);
                Assert.Equal(1, uow.Nodes.GetChildNodeCount("sub", "Docs"));
            }
        }

        [Fact]
        public void Deleting_a_tree_removes_its_children_but_not_a_sibling_sharing_the_prefix()
        {
            using (var uow = provider.Get())
            {
                // "ab" starts with the same letter as "a" but is not below it, so only a/, a/b and
                // a/b/c may disappear.
                uow.Nodes.AddRange(new[] { NodeAt("a", ""), NodeAt("a/b", "a"), NodeAt("a/b/c", "a/b"), NodeAt("ab", "") });
                uow.Complete();
                // The tree delete runs after Complete and no second Complete follows, yet the next
                // unit of work sees only "ab" left.
                uow.Nodes.DeleteNodeByPathKey("a", "Docs", NodeType.Directory);
            }

            using (var uow = provider.Get())
                Assert.Equal(new[] { "ab" }, uow.Nodes.GetAll().Select(n => n.PathKey));
        }

        [Fact]
        public void An_event_is_stored_once_per_path_and_sync_type_and_listed_as_new()
        {
            using (var uow = provider.Get())
            {
                // Both calls describe Sub/A.txt with the same sync direction. The second merges
                // into the first: one event remains, with the later type DataUpdated, the earlier
                // high-priority flag and status PENDING.
                uow.Events.Create("Sub//A.txt", Local("Sub/A.txt", EventType.New, highPriority: true));
                uow.Complete();
                uow.Events.Create("Sub/A.txt", Local("Sub/A.txt", EventType.DataUpdated));
                uow.Complete();
            }

            using (var uow = provider.Get())
            {
                // With DateTime.MinValue as the cut-off, the event created above is returned as
                // new.
                var stored = Assert.Single(uow.Events.GetNewEvents("Docs", "", DateTime.MinValue));
                Assert.Equal("Sub/A.txt", stored.Path);
                Assert.Equal(EventType.DataUpdated, stored.GetEventType());
                Assert.Equal(SyncStatus.PENDING, stored.GetSyncStatus());
                Assert.True(stored.IsHighPriority); // a later low-priority change does not clear it
            }
        }

        [Fact]
        public void Clearing_a_path_keeps_its_pending_event_and_drops_one_being_synced()
        {
            using (var uow = provider.Get())
            {
                uow.Events.Create("A.txt", Local("A.txt", EventType.New));
                uow.Events.Create("B.txt", Local("B.txt", EventType.New));
                uow.Complete();
                // Only B is moved to Syncing; A stays PENDING.
                uow.Events.SetEventStatus("B.txt", SyncStatus.Syncing);
                uow.Complete();
                // ClearEvent returns what it removed. A's pending event is kept (empty result) and
                // B's Syncing event is removed (one result), so only A.txt is left.
                Assert.Empty(uow.Events.ClearEvent("A.txt", null));
                Assert.Single(uow.Events.ClearEvent("B.txt", null));
                uow.Complete();
                Assert.Equal(new[] { "A.txt" }, uow.Events.GetAll().Select(e => e.Path));
            }
        }

        [Fact]
        public void An_event_without_client_sync_details_is_refused()
        {
            using (var uow = provider.Get())
                Assert.Throws<InvalidCastException>(() => uow.Events.Create("A.txt", new ReplicaEventInfo("A.txt", EventType.New, NodeType.File)));
        }
    }
}
