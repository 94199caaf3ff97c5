/*
 * Tests the Windows path factories and the Windows watcher. Relative paths are joined to a root
 * with the system separator, keys are lower-case, and paths are checked against Windows naming
 * rules. A watcher started on a fresh temp directory must report a file created there with its
 * relative and absolute path.
 */
using System;
using System.IO;
using System.Threading;
using IO.filesystem.Watcher;
using IO.filesystem.windows.Path;
using IO.filesystem.windows.Watcher;
using Xunit;
using SysPath = System.IO.Path;

namespace BelnoZo.Tests
{
    public class IOFilesystemWindowsTests
    {
        /// <summary>
        /// The path tests below build paths under this root but never create the directory
        /// themselves.
        /// </summary>
        static readonly string Root = SysPath.Combine(SysPath.GetTempPath(), "WinRoot");

        [Fact]
        public void RootlessFactoryBuildsPathsFromRelativeAndAbsoluteForms()
        {
            var factory = new WindowsRootlessPathFactory();
            // A leading separator, a doubled separator and mixed case: the relative part comes out
            // as Docs, Sub and Report.TXT joined by the system separator, with the case of the
            // name kept.
            var path = factory.CreateFromRelativePath(Root, @"\Docs\\Sub\Report.TXT");

            Assert.Equal(SysPath.Combine("Docs", "Sub", "Report.TXT"), path.Relative);
            Assert.Equal(SysPath.Combine(Root, "Docs", "Sub", "Report.TXT"), path.Absolute);
            Assert.Equal("Report.TXT", path.Name);
            // The key is the relative path in lower case, so paths that differ only in case share
            // a key.
            Assert.Equal(path.Relative.ToLower(), path.Key);
            Assert.Equal(SysPath.Combine("Docs", "Sub"), path.Parent.Relative);
            // A root given with a trailing separator still gives the same key when the path is
            // built from its absolute form.
            Assert.Equal(path.Key, factory.CreateFromAbsolutePath(Root + SysPath.DirectorySeparatorChar, path.Absolute).Key);
            Assert.Equal(path.Key, path.ToRelativePath().Key);
        }

        [Fact]
        public void RelativeFactoryHandsOutAFactoryForEachRoot()
        {
            // Forward slashes and a trailing slash; the parent comes out as plain "A".
            var relative = new WindowsRelativePathFactory().Create("A/b/");

            var path = new WindowsRelativePathFactory().GetFactory(Root).CreateFromRelativePath(relative);

            Assert.Equal(SysPath.Combine(Root, "A", "b"), path.Absolute);
            Assert.Equal("A", relative.Parent.Path);
        }

        /// <summary>
        /// A name ending in a dot, a name with a pipe character, or con or NUL as a path segment,
        /// even with an extension, is unsafe; Console only begins like a device name and is safe.
        /// </summary>
        [Theory]
        [InlineData("Docs/Report.txt", true)]
        [InlineData("Docs/Report.", false)]
        [InlineData("Docs/a|b.txt", false)]
        [InlineData("Docs/con.txt", false)]
        [InlineData("NUL/Report.txt", false)]
        [InlineData("Console/Report.txt", true)]
        public void PathsFollowWindowsNamingRules(string relative, bool safe)
        {
            Assert.Equal(safe, new WindowsRootlessPathFactory().CreateFromRelativePath(Root, relative).IsSafePath);
            Assert.Equal(safe, new WindowsRelativePathFactory().Create(relative).IsSafePath);
        }

        [Fact]
        public void WatcherReportsANewFileUnderItsRoot()
        {
            // A directory with a unique name, so the watcher sees only this test's file; it is
            // deleted in finally.
            var dir = Directory.CreateDirectory(SysPath.Combine(SysPath.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                // The root is the directory itself, as both the root and the absolute path.
                var root = new WindowsRootlessPathFactory().CreateFromAbsolutePath(dir, dir);
                using (var watcher = new WindowsFilesystemWatcher("test", root, 8192, new WindowsRootlessPathFactory()))
                using (var seen = new ManualResetEventSlim())
                {
                    IFilesystemEvent created = null;
                    watcher.PathsChanged += (s, e) =>
                    {
                        foreach (var change in e.Changes)
                            if (change.EventType == FilesystemEventType.New && created == null) { created = change; seen.Set(); }
                    };
                    // Started before the file is written so that its creation is seen.
                    watcher.Start();
                    File.WriteAllText(SysPath.Combine(dir, "new.txt"), "x");

                    Assert.True(seen.Wait(TimeSpan.FromSeconds(10)));
                    Assert.Equal("new.txt", created.Path.Relative);
                    Assert.Equal(SysPath.Combine(dir, "new.txt"), created.Path.Absolute);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
