/*
 * Tests filesystem locking, watcher event batching and the disk space monitor with in-memory
 * fakes. FileLockList holds one lock per workspace and path, and a LockedPath raises LockExpired
 * once its extended expiry has passed. FilesystemEventDispatcher collects watcher events over a
 * delay, drops sync temp files and passes the rest on as one batch. LocalDiskSpaceMonitor raises
 * LocalDiskSpaceChanged only when free space crosses its threshold. The second class sets up class
 * loggers first because the watcher and monitor log through them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using ErrorHandling;
using IO.Filesystem.Locking;
using IO.Filesystem;
using IO.Path;
using IO.filesystem.Monitor;
using IO.filesystem.Watcher;
using Xunit;

namespace BelnoZo.Tests
{
    public class IOFilesystemTests
    {
        /// <summary>
        /// LockedPath whose Lock and Unlock only set IsLocked, so no file is touched.
        /// </summary>
        class TestLock : LockedPath
        {
            public TestLock(LockedPathInfo info) : base(info) { }
            public override void Lock() { IsLocked = true; }
            public override void Unlock() { IsLocked = false; }
        }

        [Fact]
        public void OneLockPerWorkspaceAndPath()
        {
            // FileLockList.Instance is shared by all tests, so this test removes every lock it
            // adds.
            var list = FileLockList.Instance;
            var first = new TestLock(new LockedPathInfo { WorkspaceName = "ws" });
            Assert.True(list.TryAddLock("ws", "a/b", first));
            // The same workspace and path is refused even for a different lock object, while the
            // same path under another workspace is accepted.
            Assert.False(list.TryAddLock("ws", "a/b", new TestLock(new LockedPathInfo())));
            Assert.True(list.TryAddLock("other", "a/b", new TestLock(new LockedPathInfo())));
            Assert.True(list.TryRemoveLock("ws", "a/b", out ILockedPath removed));
            // Removal hands back the very lock object that was added first.
            Assert.Same(first, removed);
            Assert.False(list.TryGetLock("ws", "a/b", out _));
            // Removes the second lock from the shared list, whatever the result.
            list.TryRemoveLock("other", "a/b", out _);
        }

        [Fact]
        public void ExtendedLockExpiresAtTheNewTime()
        {
            var lockedPath = new TestLock(new LockedPathInfo());
            var expired = new ManualResetEventSlim();
            lockedPath.LockExpired += (s, e) => expired.Set();
            // The expiry is set 50 ms ahead, and the wait allows 5 seconds so that a slow timer
            // still passes.
            lockedPath.ExtendLockExpiry(DateTime.Now.AddMilliseconds(50));
            Assert.True(expired.Wait(5000));
        }
    }

    public class IOfilesystemWatcherMonitorTests
    {
        // As the program does at start: the watcher and monitor classes log through class loggers.
        public IOfilesystemWatcherMonitorTests() => Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());

        /// <summary>
        /// Minimal IPath: Key and Name are the relative text, it has no parent, and it is always
        /// safe and never special.
        /// </summary>
        class TestPath : IPath
        {
            public TestPath(string root, string relative) { Root = root; Relative = relative; }
            public string Root { get; }
            public string Relative { get; }
            public string Key => Relative;
            public string Name => Relative;
            public IPath Parent => null;
            public string Absolute => Root + "/" + Relative;
            public bool IsSafePath => true;
            public bool IsSpecialPath() => false;
            public IRelativePath ToRelativePath() => null;
        }

        /// <summary>
        /// Watcher that does nothing when started or stopped; Raise fires PathsChanged with a New
        /// event under a fixed root for each relative path given.
        /// </summary>
        class TestWatcher : IFilesystemWatcher
        {
            public event EventHandler Started, Pauzed, Stopped;
            public event EventHandler<ErrorEventArgs> Error;
            public event EventHandler<FSChangeEventArgs> PathsChanged;
            public string Name => "test";
            public int MaxRetriesOnError { get; set; }
            public void Raise(params string[] relatives) =>
                PathsChanged?.Invoke(this, new FSChangeEventArgs(relatives.Select(r => new FilesystemEvent(new TestPath("/ws/.Sync", r), FilesystemEventType.New))));
            public void Start() { } public void Stop() { } public void Pauze() { } public void Flush() { } public void Dispose() { }
        }

        [Fact]
        public void DispatcherBatchesWatcherEventsAfterTheDelayAndDropsSyncTempFiles()
        {
            var watcher = new TestWatcher();
            var batches = new BlockingCollection<List<string>>();
            // 0.05 is the dispatcher's delay; both Raise calls come within it, so their events
            // arrive as one batch.
            using (var dispatcher = new FilesystemEventDispatcher(watcher, 0.05))
            {
                dispatcher.PathsChanged += (s, e) => batches.Add(e.Changes.Select(c => c.Path.Relative).ToList());
                // b.unison.tmp and c.sync are sync temp files and are dropped, while a.txt and
                // then d.txt from the second call stay in the batch, in order.
                watcher.Raise("a.txt", "b.unison.tmp", "c.sync");
                watcher.Raise("d.txt");
                // Waits up to 5 seconds for the first batch the dispatcher passes on.
                Assert.True(batches.TryTake(out var batch, 5000));
                Assert.Equal(new[] { "a.txt", "d.txt" }, batch);
            }
        }

        /// <summary>
        /// Disk information whose free space percentage the test sets through FreePercent; every
        /// other query returns a fixed value.
        /// </summary>
        class FakeDisk : IFilesystemInfo
        {
            public int FreePercent = 50;
            public int GetAvailableSpacePercentage(string drivePath) => FreePercent;
            public long GetAvailableSpace(string drivePath) => 0;
            public string GetDriveRoot(IPath path) => "/";
            public string GetDriveRoot(string path) => "/";
            public long GetDirectorySize(IPath path) => 0;
            public string GetFilePathFromResources(string fileName) => fileName;
            public string GetMountDir() => "/";
            public string GetMountDir(string label) => "/";
            public string GetResourceFolder() => "/";
        }

        class TestDiskMonitor : LocalDiskSpaceMonitor
        {
            /// <summary>
            /// Threshold of 10 percent; the test drives checks itself by calling Check.
            /// </summary>
            public TestDiskMonitor(IFilesystemInfo info) : base(info, new LocalDiskSpaceSettings { ElapesInMinutes = 60, LocalDiskSpaceThresholdPercentage = 10 }) { }
            /// <summary>
            /// Adds the workspace straight to diskMonitorObjects with disk path "/", which FakeDisk
            /// answers for, in place of the base class's StartMonitoring.
            /// </summary>
            public override void StartMonitoring(string name, string dataPath, IFilesystemWatcher filesystemWatcher) =>
                diskMonitorObjects.Add(new DiskspaceMonitorObjects { Name = name, PhysicalDiskPath = "/", DataLocation = dataPath, ReplicaWatcher = filesystemWatcher });
        }

        [Fact]
        public void DiskMonitorReportsOnlyThresholdTransitions()
        {
            var disk = new FakeDisk();
            var monitor = new TestDiskMonitor(disk);
            var changes = new BlockingCollection<bool>();
            monitor.LocalDiskSpaceChanged += (s, e) => changes.Add(e.ThresholdReached);
            monitor.StartMonitoring("ws", "/data", new TestWatcher());
            // 10 percent free equals the 10 percent threshold, which counts as reached, so one
            // change with ThresholdReached true follows.
            disk.FreePercent = 10;
            monitor.Check();
            Assert.True(changes.TryTake(out bool reached, 5000) && reached);
            Assert.True(monitor.IsThresholdReached("ws"));
            // Still 10 percent: no transition, so no event may arrive within 300 ms.
            monitor.Check();
            Assert.False(changes.TryTake(out _, 300));
            // 11 percent is above the threshold, so the state flips back and one change with
            // ThresholdReached false is raised.
            disk.FreePercent = 11;
            monitor.Check();
            Assert.True(changes.TryTake(out reached, 5000) && !reached);
            // Removes the workspace so that the monitor holds nothing after the test.
            monitor.StopMonitoring("ws");
        }
    }
}
