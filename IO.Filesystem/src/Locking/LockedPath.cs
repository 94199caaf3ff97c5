/*
 * Serves as the base for path locks: it copies its state from a LockedPathInfo and runs a one-shot
 * timer that raises LockExpired at ExpiryDateTime. Subclasses implement Lock and Unlock. The
 * force-write calls go to an optional IPathLocker and do nothing while that locker is null.
 */
using System;
using System.Threading;
using IO.Path;

namespace IO.Filesystem.Locking
{
    public abstract class LockedPath : ILockedPath
    {
        protected IPathLocker lockedPath = null;
        protected Timer expiryTimer = null;
        protected string LocalLocationID;

        public abstract void Lock();
        public abstract void Unlock();

        public string WorkspaceName { get; set; }
        public IPath Path { get; set; }
        public string LockLocationID { get; protected set; }
        public string OwnerName { get; protected set; }
        public DateTime ExpiryDateTime { get; protected set; }
        public NodeType NodeType { get; protected set; }
        public bool IsLocked { get; protected set; }

        public event EventHandler LockExpired;

        public LockedPath(LockedPathInfo info)
        {
            WorkspaceName = info.WorkspaceName;
            Path = info.Path;
            ExpiryDateTime = info.ExpiryDateTime;
            NodeType = info.NodeType;
            LockLocationID = info.LockLocationID;
            LocalLocationID = info.LocalLocationID;
            OwnerName = info.OwnerName;
        }

        public void CloseForceWrite()
        {
            if (lockedPath != null)
                lockedPath.CloseForceWrite();
        }

        public void OpenForceWrite()
        {
            if (lockedPath != null)
                lockedPath.OpenForceWrite();
        }

        public void ExtendLockExpiry(DateTime pExpiryDateTime)
        {
            ExpiryDateTime = pExpiryDateTime;
            // Restarting the timer makes the new expiry replace the old one instead of leaving an
            // earlier callback pending.
            StartExpiryTimer();
        }

        protected void StartExpiryTimer()
        {
            StopExpiryTimer();
            // A past expiry gives a negative span, which is clamped to 0 so the timer fires at
            // once; an expiry 2 s ahead gives 2000 ms. Passing Timeout.Infinite as the period
            // makes the timer fire only once.
            int dueTime = Math.Max(0, (int) (ExpiryDateTime - DateTime.Now).TotalMilliseconds);
            expiryTimer = new Timer(ExpiryTimerCallBack, null, dueTime, Timeout.Infinite);
        }

        protected void StopExpiryTimer()
        {
            if (expiryTimer != null)
                expiryTimer.Dispose();
        }

        protected void ExpiryTimerCallBack(object state)
        {
            // The timer runs this on a thread-pool thread, not on the thread that set the expiry.
            LockExpired?.Invoke(this, EventArgs.Empty);
        }
    }
}
