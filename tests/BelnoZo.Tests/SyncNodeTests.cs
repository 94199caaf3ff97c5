/*
 * Checks the equality rule of RemoteFileNode. Two file nodes are compared by hash when both have
 * one, and by modification time when either hash is empty. A fixed IPath shared by every node
 * keeps the path out of the comparison. The last check shows that ToFileNode yields null for
 * directory info.
 */
using IO.Path;
using Sync.Node;
using Sync.Node.ExtensionMethods;
using Xunit;

namespace BelnoZo.Tests
{
    public class SyncNodeTests
    {
        /// <summary>One path object both nodes share (no platform path factory is needed for the rule).</summary>
        private class SamePath : IPath
        {
            public string Root => "";
            public string Key => "a.txt";
            public string Name => "a.txt";
            public IPath Parent => null;
            public string Relative => "a.txt";
            public string Absolute => "a.txt";
            public bool IsSafePath => true;
            public bool IsSpecialPath() => false;
            public IRelativePath ToRelativePath() => null;
        }

        private static readonly IPath Path = new SamePath();

        /// <summary>
        /// Every node built here has the same path, size 5 and type File; only mtime and hash vary.
        /// </summary>
        private static RemoteFileNode Node(long mtime, string hash) =>
            new RemoteFileNode(null, new JsonNodeInfo { Path = "a.txt", Size = 5, Mtime = mtime, Hash = hash, Type = IO.NodeType.File }, Path, true);

        [Fact]
        public void File_nodes_are_equal_by_hash_when_both_have_one_else_by_write_time()
        {
            // Both hashes are "aa", so the differing mtimes 1 and 2 do not matter; "aa" against
            // "bb" differ even with equal mtimes.
            Assert.True(Node(1, "aa").Equals(Node(2, "aa")));
            Assert.False(Node(1, "aa").Equals(Node(1, "bb")));
            // One hash is empty, so mtime decides: 1 against 2 differ, while 1 against 1 are equal
            // despite the other hash being set.
            Assert.False(Node(1, "").Equals(Node(2, "aa")));
            Assert.True(Node(1, "").Equals(Node(1, "aa")));
            Assert.Null(new JsonNodeInfo { Type = IO.NodeType.Directory }.ToFileNode(null));
        }
    }
}
