using IO;
using IO.Filesystem.Locking;
using IO.Path;
using Logging;
using Logging.Targets;
using System;
using System.IO;

namespace BelnoZo.Business
{
    /// <summary>
    /// ErrorCode holds the server response status, or -1 when the failure was wrapped from another
    /// exception.
    /// </summary>
    public class LockException : Exception
    {

        public int ErrorCode { get; private set; }

        public LockException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public LockException(string message, int errorCode, Exception inner) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

    }

    public class LockManager
    {
        private static LockManager _instance = null;
        private static readonly object _syncRoot = new Object();

        /// <summary>
        /// Double-checked locking so only one instance is created when threads race on first
        /// access.
        /// </summary>
        public static LockManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new LockManager();
                        }
                    }
                }
                return _instance;
            }
        }

        readonly ILog Log = LogManager.GetClassLogger(typeof(LockManager));

        private ILockedPathFactory lockedPathFactory;

        private LockManager() { }

        /// <summary>
        /// Must be called before any lock is created; otherwise the factory field is null and Lock
        /// throws.
        /// </summary>
        public void Initialize(ILockedPathFactory lockedPathFactory)
        {
            this.lockedPathFactory = lockedPathFactory;
        }

        public event LockedPathsUpdated LockedPathsUpdated;

        /// <summary>
        /// Lock a path with the given lock parameters
        /// Path can be rootless or relative to root workspace, and will be converted to rootless relative path. 
        /// </summary>
        /// <param name="pWorkspaceName">The workspace containing the path</param>
        /// <param name="pOwnerName">The account owner name of the identity editing the file</param>
        /// <param name="path">The path to edit (can be rootless or relative to root workspace)</param>
        /// <param name="pNodeType">The file/folder type of the lock</param>
        /// <param name="pExpiryTimestamp">The expiration unix timestamp of the lock</param>
        /// <param name="pLocationID">The locking location id</param>
        public void Lock(string pWorkspaceName, string pOwnerName, IPath path, NodeType pNodeType, Int64 pExpiryTimestamp, string pLocationID)
        {
            // Locks on paths absent locally are ignored; a node type other than File or Directory
            // skips this check.
            if ((pNodeType == NodeType.File && !File.Exists(path.Absolute)) ||
                (pNodeType == NodeType.Directory && !Directory.Exists(path.Absolute)))
            {
                Log.Info($"Received lock for path [{path.Relative}] that does not exist locally - ignoring");
                return;
            }

            // The server sends unix seconds in UTC; they are converted to local time to compare
            // with DateTime.Now.
            DateTime expiryDateTime = DateTimeOffset.FromUnixTimeSeconds(pExpiryTimestamp).LocalDateTime;

            if (expiryDateTime < DateTime.Now)
            {
                Log.Info($"Received lock for path [{path.Relative}] with past expiry time - ignoring");
                return;
            }

            // An existing entry only has its expiry extended; owner and location of the first lock
            // are kept.
            if (FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath existingLockedPath))
            {
                // path is already locked locally. This could be a lock refresh of a path locked by another client.
                existingLockedPath.ExtendLockExpiry(expiryDateTime);
                return;
            }
            LockedPathInfo pathInfo = new LockedPathInfo
            {
                WorkspaceName = pWorkspaceName,
                ExpiryDateTime = expiryDateTime,
                LocalLocationID = Settings.LocationID.ToString(),
                LockLocationID = pLocationID,
                NodeType = pNodeType,
                OwnerName = pOwnerName,
                Path = path
            };
            ILockedPath lockedPath = lockedPathFactory.GetInstance(pathInfo);
            // The expiry handler is attached after locking and before the entry is listed, so
            // expiry removes it through Unlock.
            lockedPath.Lock();
            lockedPath.LockExpired += LockedPath_LockExpired;
            FileLockList.Instance.TryAddLock(pWorkspaceName, path.Key, lockedPath);
            LockedPathsUpdated?.Invoke(lockedPath, true);
        }

        /// <summary>
        /// Lock a path with the given lock parameters
        /// Path can be rootless or relative to root workspace, and will be converted to rootless relative path. 
        /// </summary>
        /// <param name="pWorkspaceName">The workspace containing the path</param>
        /// <param name="pOwnerName">The account owner name of the identity editing the file</param>
        /// <param name="path">The path to edit (can be rootless or relative to root workspace)</param>
        /// <param name="pNodeType">The file/folder type of the lock</param>
        /// <param name="pExpiryTimestamp">The expiration unix timestamp of the lock</param>
        /// <param name="pLocationID">The locking location id</param>
        public void CreateLock(string pWorkspaceName, string pOwnerName, IPath path, NodeType pNodeType, Int64 pExpiryTimestamp, string pLocationID)
        {
            if ((pNodeType == NodeType.File && !File.Exists(path.Absolute)) ||
                (pNodeType == NodeType.Directory && !Directory.Exists(path.Absolute)))
            {
                Log.Info($"Received lock for path [{path.Relative}] that does not exist locally - ignoring");
                return;
            }

            DateTime expiryDateTime = DateTimeOffset.FromUnixTimeSeconds(pExpiryTimestamp).LocalDateTime;

            if (expiryDateTime < DateTime.Now)
            {
                Log.Info($"Received lock for path [{path.Relative}] with past expiry time - ignoring");
                return;
            }

            if (FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath existingLockedPath))
            {
                // path is already locked locally. This could be a lock refresh of a path locked by another client.
                existingLockedPath.ExtendLockExpiry(expiryDateTime);
            }
            else
            {
                LockedPathInfo pathInfo = new LockedPathInfo
                {
                    WorkspaceName = pWorkspaceName,
                    ExpiryDateTime = expiryDateTime,
                    LocalLocationID = Settings.LocationID.ToString(),
                    LockLocationID = pLocationID,
                    NodeType = pNodeType,
                    OwnerName = pOwnerName,
                    Path = path
                };
                ILockedPath lockedPath = lockedPathFactory.GetInstance(pathInfo);
                lockedPath.Lock();
                lockedPath.LockExpired += LockedPath_LockExpired;
                FileLockList.Instance.TryAddLock(pWorkspaceName, path.Key, lockedPath);
                LockedPathsUpdated?.Invoke(lockedPath, true);
            }
            if (pLocationID == Settings.LocationID.ToString())
            {
                // Assume the lock was made locally because the locationID is the same. Root lock with API call request
                try
                {
                    Workspace workspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
                    // Math.Abs turns an already-passed expiry into a positive duration; e.g.
                    // expiry 1000 with now at 1030 sends 30 seconds. Convert.ToInt32 throws for
                    // spans beyond int range.
                    int expirationSecondsRelative = Convert.ToInt32(Math.Abs(pExpiryTimestamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds()));

                    // A null workspace or account throws here and is wrapped as a LockException
                    // with code -1.
                    Account account = AccountFactory.getInstance().getLoggedOnWithHighestPermissionsForWorkspace(workspace);
                    var response = API.ApiTaskFactory.getInstance().CreateLockApiTask(workspace, account.Token, path.Key, expirationSecondsRelative).send();
                    if (!response.Success)
                    {
                        // This LockException is itself caught below and wrapped again, so callers
                        // see code -1 with the status in the inner exception.
                        throw new LockException($"API call locking {path.Absolute} failed", response.Status);
                    }
                }
                catch (Exception ex)
                {
                    throw new LockException($"Error unlocking {path.Absolute}", -1, ex);
                }
            }
        }

        /// <summary>
        /// Unlock a path relative to workspace root.
        /// </summary>
        /// <param name="pWorkspaceName">The workspace containing the path</param>
        /// <param name="path">The path to edit (can be rootless or relative to root workspace)</param>
        /// <param name="pLocationID">The locking location id</param>
        public void Unlock(string pWorkspaceName, IPath path, string pLocationID)
        {
            if (FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath lockedPath))
            {
                lockedPath.Unlock();
                LockedPathsUpdated?.Invoke(lockedPath, false);
                FileLockList.Instance.TryRemoveLock(pWorkspaceName, path.Key, out _);
            }
        }

        /// <summary>
        /// Removes a path lock. Used when lock has expired or file access was denied by root
        /// </summary>
        /// <param name="pWorkspaceName">The workspace containing the path</param>
        /// <param name="path">The path to edit (can be rootless or relative to root workspace)</param>
        /// <param name="pLocationID">The locking location id</param>
        public void RemoveLock(string pWorkspaceName, IPath path, string pLocationID)
        {
            if (FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath lockedPath))
            {
                lockedPath.Unlock();
                LockedPathsUpdated?.Invoke(lockedPath, false);
                FileLockList.Instance.TryRemoveLock(pWorkspaceName, path.Key, out _);
            }

            if (pLocationID == Settings.LocationID.ToString())
            {
                // Assume the lock was made locally because the locationID is the same. Root lock with API call request
                try
                {
                    Workspace workspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
                    Account account = AccountFactory.getInstance().getLoggedOnWithHighestPermissionsForWorkspace(workspace);
                    var response = API.ApiTaskFactory.getInstance().CreateUnlockApiTask(workspace, account.Token, path.Key).send();
                    if (!response.Success)
                    {
                        throw new LockException($"API call unlocking {path.Absolute} failed", response.Status);
                    }
                }
                catch (Exception ex)
                {
                    throw new LockException($"Error unlocking {path.Absolute}", -1, ex);
                }
            }
        }

        /// <summary>
        /// Check if a path is locked localy. 
        /// </summary>
        /// <param name="pWorkspaceName">The workspace containing the path</param>
        /// <param name="path">The path to edit (can be rootless or relative to root workspace)</param>
        /// <returns>Boolean: True if locked, False if not.</returns>
        public bool IsLocked(string pWorkspaceName, IPath path)
        {
            // An entry in the list can exist while its lock is no longer held, so both conditions
            // are checked.
            return FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath lockedPath) && lockedPath.IsLocked;
        }

        public bool TryGetLocked(string pWorkspaceName, IPath path, out ILockedPath pLockedPath)
        {
            if (FileLockList.Instance.TryGetLock(pWorkspaceName, path.Key, out ILockedPath lockedPath))
            {
                pLockedPath = lockedPath;
                return true;
            }
            else
            {
                pLockedPath = null;
                return false;
            }
        }

        /// <summary>
        /// Raised by the locked path itself; errors are logged and never rethrown into the caller
        /// of the event.
        /// </summary>
        private void LockedPath_LockExpired(object sender, EventArgs e)
        {
            ILockedPath lockedPath = (ILockedPath)sender;
            try
            {
                Unlock(lockedPath.WorkspaceName, lockedPath.Path, lockedPath.LockLocationID);
            }
            catch (Exception ex)
            {
                Log?.Error($"Failed automatically unlocking path [{lockedPath.Path.Relative}] after lock expired.", ex);
            }
        }

        /// <summary>
        /// Both helpers throw when the workspace or its replica is unknown, and build a rootless
        /// path against the replica's current folder.
        /// </summary>
        public IPath GetPathFromRelative(string pWorkspaceName, string relativePath)
        {
            Workspace workspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
            if (workspace == null)
            {
                throw new Exception($"Unable to find Workspace for {pWorkspaceName}");
            }
            LocalReplica replica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
            if (replica == null)
            {
                throw new Exception($"Unable to find LocalReplica for {pWorkspaceName}");
            }
            return GlobalPathFactory.GetRootless().CreateFromRelativePath(replica.CurrentPath, relativePath);
        }

        public IPath GetPathFromAbsolute(string pWorkspaceName, string absolutePath)
        {
            Workspace workspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
            if (workspace == null)
            {
                throw new Exception($"Unable to find Workspace for {pWorkspaceName}");
            }
            LocalReplica replica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
            if (replica == null)
            {
                throw new Exception($"Unable to find LocalReplica for {pWorkspaceName}");
            }
            return GlobalPathFactory.GetRootless().CreateFromAbsolutePath(replica.CurrentPath, absolutePath);
        }
    }
}
