using System;
using System.Threading;
using IO.Filesystem.Locking;
using Xunit;

namespace BelnoZo.Tests
{
    public class IOFilesystemTests
    {
        class TestLock : LockedPath
        {
            public TestLock(LockedPathInfo info) : base(info) { }
            public override void Lock() { IsLocked = true; }
            public override void Unlock() { IsLocked = false; }
        }

        [Fact]
        public void OneLockPerWorkspaceAndPath()
        {
            var list = FileLockList.Instance;
            var first = new TestLock(new LockedPathInfo { WorkspaceName = "ws" });
            Assert.True(list.TryAddLock("ws", "a/b", first));
            Assert.False(list.TryAddLock("ws", "a/b", new TestLock(new LockedPathInfo())));
            Assert.True(list.TryAddLock("other", "a/b", new TestLock(new LockedPathInfo())));
            Assert.True(list.TryRemoveLock("ws", "a/b", out ILockedPath removed));
            Assert.Same(first, removed);
            Assert.False(list.TryGetLock("ws", "a/b", out _));
            list.TryRemoveLock("other", "a/b", out _);
        }

        [Fact]
        public void ExtendedLockExpiresAtTheNewTime()
        {
            var lockedPath = new TestLock(new LockedPathInfo());
            var expired = new ManualResetEventSlim();
            lockedPath.LockExpired += (s, e) => expired.Set();
            lockedPath.ExtendLockExpiry(DateTime.Now.AddMilliseconds(50));
            Assert.True(expired.Wait(5000));
        }
    }
}
