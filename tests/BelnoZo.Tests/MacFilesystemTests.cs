/*
 * Runs the macOS filesystem code on the Unix filesystem of the machine, in a temp directory
 * holding docs/a.txt that is made for each test and deleted in Dispose. It checks that the Mac
 * path factories keep their paths as MacPath and MacRelativePath, that a symbolic link counts as a
 * special path, and that a Unix locked path keeps a file from writes only when the lock is held
 * from another location. Force-write lets writes through for a time. The extern alias takes the
 * Unix locking namespace from the assembly referenced under that alias.
 */
extern alias unix;
using System;
using System.Collections.Generic;
using System.IO;
using IO.Filesystem;
using IO.Filesystem.Locking;
using unix::IO.filesystem.unix.Locking;
using IO.filesystem.unix.mac.Filesystem;
using IO.filesystem.unix.mac.Path;
using IO.filesystem.unix.mac.Settings;
using IO.Path;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>The macOS filesystem code (031 on 081) where it runs on this machine's Unix filesystem.</summary>
    public class MacFilesystemTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own directory.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "macfs-" + Guid.NewGuid().ToString("N"));

        public MacFilesystemTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "docs"));
            File.WriteAllText(Path.Combine(root, "docs", "a.txt"), "a");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Records each lock and unlock call with its relative path instead of calling OS locking.
        /// </summary>
        class RecordingLocking : IFilesystemLocking
        {
            public readonly List<string> Calls = new List<string>();
            public void LockPath(IPath path) => Calls.Add("lock " + path.Relative);
            public void UnlockPath(IPath path) => Calls.Add("unlock " + path.Relative);
        }

        /// <summary>
        /// LocalLocationID is always "here", so a lockLocation of "here" is a lock taken by this
        /// location; the expiry is an hour ahead, so it can't pass during a test.
        /// </summary>
        ILockedPath LockAt(IPath path, string lockLocation, RecordingLocking locking) =>
            new UnixLockedPathFactory(locking).GetInstance(new LockedPathInfo
            {
                Path = path, LockLocationID = lockLocation, LocalLocationID = "here", ExpiryDateTime = DateTime.Now.AddHours(1),
            });

        [Fact]
        public void PathsFromTheFactoriesStayMacPathsRelativeToTheirRoot()
        {
            // A root with a trailing slash and a doubled slash in the absolute path still give
            // "docs/a.txt".
            var path = new MacRelativePathFactory().GetFactory(root + "/").CreateFromAbsolutePath(root + "//docs/a.txt");

            Assert.IsType<MacPath>(path);
            Assert.Equal("docs/a.txt", path.Relative);
            Assert.Equal(Path.Combine(root, "docs", "a.txt"), path.Absolute);
            Assert.Equal("a.txt", path.Name);
            Assert.IsType<MacPath>(path.Parent);
            Assert.Equal("docs", path.Parent.Relative);
            var relative = path.ToRelativePath();
            Assert.IsType<MacRelativePath>(relative);
            Assert.IsType<MacRelativePath>(relative.Parent);
            Assert.Equal("docs", relative.Parent.Path);
            // A path right under "/" has "/" as its parent.
            Assert.Equal("/", new MacRootlessPathFactory().CreateFromRelativePath("/", "etc").Parent.Absolute);
        }

        [Fact]
        public void SymbolicLinksAreSpecialPathsFilesAndMissingPathsAreNot()
        {
            var factory = new MacPathFactory(root);
            // Creates root/link as a symbolic link to docs/a.txt through Mono.Unix.
            Mono.Unix.UnixFileSystemInfo.GetFileSystemEntry(Path.Combine(root, "docs", "a.txt")).CreateSymbolicLink(Path.Combine(root, "link"));

            Assert.True(factory.CreateFromRelativePath("link").IsSpecialPath());
            Assert.False(factory.CreateFromRelativePath("docs/a.txt").IsSpecialPath());
            Assert.False(factory.CreateFromRelativePath("docs").IsSpecialPath());
            // A missing path is not special and throws nothing.
            Assert.False(factory.CreateFromRelativePath("missing").IsSpecialPath());
        }

        static void OpenForWriting(string path)
        {
            // Opens for writing and closes at once; throws IOException while the file is held.
            using (new FileStream(path, FileMode.Open, FileAccess.Write)) { }
        }

        [Fact]
        public void AFileLockedElsewhereIsHeldUntilUnlockedAndForceWriteLetsWritesThrough()
        {
            var locking = new RecordingLocking();
            var path = new MacPathFactory(root).CreateFromRelativePath("docs/a.txt");
            var locked = LockAt(path, "elsewhere", locking);

            // The lock comes from another location, so writing is refused while reading still
            // works.
            locked.Lock();
            Assert.True(locked.IsLocked);
            Assert.Throws<IOException>(() => OpenForWriting(path.Absolute));
            Assert.Equal("a", File.ReadAllText(path.Absolute));

            // Writes get through between OpenForceWrite and CloseForceWrite, and the file is held
            // again after that.
            locked.OpenForceWrite();
            OpenForWriting(path.Absolute);
            locked.CloseForceWrite();
            Assert.Throws<IOException>(() => OpenForWriting(path.Absolute));

            locked.Unlock();
            OpenForWriting(path.Absolute);
            Assert.False(locked.IsLocked);
            // Lock and Unlock each reach the locking service once; the force-write calls never do.
            Assert.Equal(new[] { "lock docs/a.txt", "unlock docs/a.txt" }, locking.Calls);
        }

        [Fact]
        public void ALockTakenHereOrOnADirectoryHoldsNoFile()
        {
            var locking = new RecordingLocking();
            var factory = new MacPathFactory(root);

            // A lock taken by this location leaves the file open for writing.
            var own = LockAt(factory.CreateFromRelativePath("docs/a.txt"), "here", locking);
            own.Lock();
            OpenForWriting(Path.Combine(root, "docs", "a.txt"));
            own.Unlock();

            // Locking a directory from another location throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => LockAt(factory.CreateFromRelativePath("docs"), "elsewhere", locking).Lock());
            // Neither the local lock nor the refused directory lock reached the locking service.
            Assert.Empty(locking.Calls);
        }

        [Fact]
        public void SyncSettingsPointIntoTheResourcesOfTheProgram()
        {
            var settings = new MacFilesystemSyncSettings(new MacFilesystem());

            // The program's base directory without its trailing slash, from which the Unison
            // executable and the program files directory are expected.
            var resources = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            Assert.Equal(Path.Combine(resources, "unison-2.48.3"), settings.UnisonExe);
            Assert.Equal(resources, settings.ProgFilesDir);
        }
    }
}
