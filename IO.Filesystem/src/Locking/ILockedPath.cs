/*
 * Describes a lock held on a path, with its owner, workspace, expiry and a LockExpired event, plus
 * a factory that builds such locks from a LockedPathInfo.
 */
using System;
using IO.Path;

namespace IO.Filesystem.Locking
{
    public interface ILockedPath
    {
        event EventHandler LockExpired;

        DateTime ExpiryDateTime { get; }
        IPath Path { get; set; }
        bool IsLocked { get; }
        string LockLocationID { get; }
        NodeType NodeType { get; }
        string OwnerName { get; }
        string WorkspaceName { get; set; }

        void ExtendLockExpiry(DateTime pExpiryDateTime);
        void Lock();
        void Unlock();
        void OpenForceWrite();
        void CloseForceWrite();
    }


    public interface ILockedPathFactory
    {
        ILockedPath GetInstance(LockedPathInfo info);
    }
}
