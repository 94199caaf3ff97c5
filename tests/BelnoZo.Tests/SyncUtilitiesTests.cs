/*
 * Tests for the sync utilities: the hash calculator over byte arrays and files, the replica and
 * stream writers that AsyncFileWriterFactory builds over temporary files, and relative path
 * comparison. The Writer helper gives each writer test a fresh temp file and a replica writer
 * whose remote node carries the expected file size. The writer tests then watch the writer's
 * events through TaskCompletionSource objects, each bounded by a 10-second delay. Tests that
 * create a temp file delete it as their last step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Logging.NLog;
using Sync.Node;
using Sync.Utilities;
using Xunit;

namespace BelnoZo.Tests
{
    public class SyncUtilitiesTests
    {
        /// <summary>
        /// Runs before every test, because xUnit builds a new instance of the class for each test
        /// method.
        /// </summary>
        public SyncUtilitiesTests() => Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());

        [Fact]
        public void File_hash_is_xxhash64_as_16_hex_digits_for_whole_and_partial_content()
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("hello world"));
            // Empty input is pinned to a fixed 16-digit lowercase hex string, so any change to the
            // algorithm or its formatting fails here.
            Assert.Equal("ef46db3751d8e999", HashCalculator.CalculateHashForByteData(new byte[0]));
            Assert.Equal(HashCalculator.CalculateHashForByteData(Encoding.ASCII.GetBytes("hello world")), HashCalculator.CalculateHashForFile(path));
            // Hashing only the first 5 bytes of the "hello world" file must equal hashing "hello"
            // alone, so the length counts bytes from the start of the file.
            Assert.Equal(HashCalculator.CalculateHashForByteData(Encoding.ASCII.GetBytes("hello")), HashCalculator.CalculateHashForPartialFileContent(path, 5));
            // A missing file gives an empty string instead of an exception.
            Assert.Equal("", HashCalculator.CalculateHashForFile(path + ".missing"));
            File.Delete(path);
        }

        /// <summary>
        /// The node's Size is the length at which the writer treats the file as complete; the name
        /// "ws" and the single uncancelled token are the same for every caller.
        /// </summary>
        private static (IAsyncReplicaFileWriter writer, string path) Writer(long size)
        {
            var path = Path.GetTempFileName();
            var node = new RemoteFileNode(null, new JsonNodeInfo { Size = size }, null);
            return (new AsyncFileWriterFactory().GetReplicaWriterInstance("ws", path, node, new List<CancellationToken> { CancellationToken.None }), path);
        }

        [Fact]
        public async Task Replica_writer_appends_blocks_and_completes_at_the_file_size()
        {
            var (writer, path) = Writer(6);
            var completed = new TaskCompletionSource<bool>();
            writer.WriteCompleted += (s, e) => completed.TrySetResult(true);
            // Write takes a start offset, an end offset and the bytes, so these two calls cover
            // 0–3 and 3–6 and together reach the size of 6.
            await writer.Write(0, 3, new byte[] { 1, 2, 3 });
            await writer.Write(3, 6, new byte[] { 4, 5, 6 });
            await writer.WaitForCompletion();
            // The completion is awaited before the event is raised; wait for the event as well.
            Assert.True(await Task.WhenAny(completed.Task, Task.Delay(10000)) == completed.Task);
            // The writer is disposed before the file is read, so the read sees the finished file.
            writer.Dispose();
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, File.ReadAllBytes(path));
            File.Delete(path);
        }

        [Fact]
        public async Task Stream_writer_over_a_longer_file_leaves_only_the_new_content()
        {
            var path = Path.GetTempFileName();
            // The file starts at 6 bytes while the node says 3, so the final check shows the old
            // tail is cut off rather than left behind.
            File.WriteAllBytes(path, new byte[] { 9, 9, 9, 9, 9, 9 });
            var node = new RemoteFileNode(null, new JsonNodeInfo { Size = 3 }, null);
            using (var writer = new AsyncFileWriterFactory().GetStreamWriterInstance("ws", path, node, new List<CancellationToken> { CancellationToken.None }, new MemoryStream(new byte[] { 1, 2, 3 })))
            {
                writer.Write(0);
                await writer.WaitForCompletion();
            }
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            File.Delete(path);
        }

        [Fact]
        public async Task Replica_writer_fails_when_more_bytes_arrive_than_the_file_has()
        {
            var (writer, path) = Writer(4);
            var failed = new TaskCompletionSource<Exception>();
            writer.WriteFailed += (s, e) => failed.TrySetResult(e.Reason);
            // Six bytes arrive for a file of size 4, so WriteFailed is expected instead of
            // WriteCompleted.
            await writer.Write(0, 6, new byte[6]);
            await writer.WaitForCompletion();
            Assert.True(await Task.WhenAny(failed.Task, Task.Delay(10000)) == failed.Task);
            writer.Dispose();
            Assert.Contains("mismatch", failed.Task.Result.Message);
            File.Delete(path);
        }

        [Fact]
        public void Relative_paths_compare_without_a_leading_separator_but_with_case()
        {
            var sep = Path.DirectorySeparatorChar;
            // Whatever the platform separator is, a leading one is dropped and it matches "/" in
            // the other path.
            Assert.True(RelativePathCompare.Compare(sep + "a" + sep + "b", "a/b"));
            // Paths that differ only in letter case are not equal.
            Assert.False(RelativePathCompare.Compare("a/B", "a/b"));
        }
    }
}
