using DB.Repository;
using DB.UnifOfWork;
using Logging;
using Messaging.Enum;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using Sync.Utilities;
using DaldeNor;
using System.Timers;

namespace Sync.Archive
{
    using Node = SyncLib.DB.Models.Node;
    /// <summary>
    /// Keeps an in-memory copy of a workspace's nodes next to the database. Every change writes to
    /// the database first and then to the cache. Lookups, except GetNodes, read only the cache.
    /// </summary>
    public abstract class CachedArchive : ICachedArchive
    {
        public event EventHandler<LoadedEventArgs> Loaded;
        /// <summary>
        /// True only after a successful Load. It becomes false again when the idle timer or a
        /// reload calls Unload.
        /// </summary>
        public bool IsLoaded { get => loadState == LoadState.Loaded; }
        private LoadState loadState { get; set; }
        public IEnumerable<LoadStateResult> LoadingState =>
            new List<LoadStateResult> { new LoadStateResult { Type = this.GetType(), State = loadState } };

        protected static readonly string PARENT_KEY_KEYSTORE_NAME = "ParentKey";
        protected static readonly string HASH_AND_SIZE_KEYSTORE_NAME = "HashAndSize";
        protected readonly IO.IRootNode root;
        protected BraberiaCache<string, Node> nodeCache;
        private IWorkspaceUnitOfWork continuousDatabaseConnection;
        private Timer cacheTimer;
        private readonly object unitOfWorkLockObject = new object();
        private readonly string workspaceName = "";
        private readonly ILog log = LogManager.GetClassLogger(typeof(CachedArchive));
        protected bool disposed = false;

        public CachedArchive(IO.IRootNode rootPath, string workspaceName, double pCacheUnloadInterval)
        {
            root = rootPath;
            this.workspaceName = workspaceName;
            SetupCache();
            // The interval is in milliseconds. A value of zero or less creates no timer, so the
            // cache is never unloaded for inactivity, and every cacheTimer?. call then does
            // nothing. The timer is not started here; it first starts on the first reset or at the
            // end of a successful load.
            if (pCacheUnloadInterval > 0)
            {
                cacheTimer = new Timer(pCacheUnloadInterval);
                cacheTimer.Elapsed += CacheTimer_Elapsed;
            }
        }

        protected abstract IWorkspaceUnitOfWork GetUnitOfWork(string workspaceName);

        private IWorkspaceUnitOfWork GetCorrectUnitOfWork(string workspaceName)
        {
            // Every database access restarts the idle countdown, so the public methods that reach
            // the database do not call ResetCacheTimer themselves.
            ResetCacheTimer();
            // The lock covers only the read of the shared connection. When none is open, a fresh
            // unit of work is made outside the lock, and the caller owns it and must dispose it.
            lock (unitOfWorkLockObject)
            {
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }
            return GetUnitOfWork(workspaceName);
        }

        private void SetupCache()
        {
            nodeCache = new BraberiaCache<string, Node>(
                new BraberiaCacheDesc
                {
                    ReturnCopies = true,
                    SaveChangedExplicit = false
                }
            );
            // Entries are keyed by PathKey. ParentKey is a second index that
            // GetDirectoryChildCount uses to find children.
            nodeCache.SetDefaultKeyFunction(e => e.PathKey);
            nodeCache.AddAltKeystore<string>(PARENT_KEY_KEYSTORE_NAME, (k, n) => n.ParentKey);
            // This key is the Hash text followed directly by the Size text, with nothing between
            // them.
            nodeCache.AddAltKeystore<string>(HASH_AND_SIZE_KEYSTORE_NAME, (k, n) => n.Hash.ToString() + n.Size.ToString());
        }

        public void Load()
        {
            log?.Debug("Loading CachedArchive for vault " + workspaceName + ".");
            Load(5);
        }

        private void Load(int pRetries = 5)
        {
            Stopwatch sw = new Stopwatch();
            cacheTimer?.Stop();
            try
            {
                var uof = GetCorrectUnitOfWork(workspaceName);
                using (uof == continuousDatabaseConnection ? null : uof)
                {
                    sw.Start();
                    // The cache is emptied before reading, so a reload replaces the cached entries
                    // instead of merging with them.
                    Unload();
                    loadState = LoadState.Loading;
                    List<Node> allNodes = uof.Nodes.GetAll().ToList();
                    nodeCache.SetRange(allNodes);
                    nodeCache.SaveChanges();
                    sw.Stop();
                    loadState = LoadState.Loaded;
                    // Subscribers are called on the thread that ran Load. For LoadAsync this is a
                    // thread-pool thread.
                    Loaded?.Invoke(this, new LoadedEventArgs(sw.Elapsed, null));
                    cacheTimer?.Start();
                }
            }
            catch (Exception e)
            {
                // Load(5) allows up to six attempts, the first one plus five retries. Each retry
                // is a recursive call with a new stopwatch, and it clears the cache again before
                // reloading.
                if (pRetries > 0)
                {
                    log?.Debug($"Loading CachedArchive failed. Retries left: {pRetries - 1}", e);
                    Load(pRetries - 1);
                }
                else
                {
                    log?.Error($"Error loading CachedArchive. Retries failed", e);
                    loadState = LoadState.Error;
                    // After the last failed attempt the state is Error, and Loaded is raised with
                    // the exception. Elapsed covers only the final attempt.
                    Loaded?.Invoke(this, new LoadedEventArgs(sw.Elapsed, e));
                }
            }
        }

        public async Task LoadAsync()
        {
            await Task.Run(() => { Load(); });
        }

        private void Unload()
        {
            loadState = LoadState.NotLoaded;
            nodeCache.Clear();
            nodeCache.SaveChanges();
        }

        /// <summary>
        /// Runs on a thread-pool thread whenever a full interval passes with no timer reset. It
        /// empties the cache, so cache-only lookups return nothing until Load runs again.
        /// </summary>
        private void CacheTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            log?.Debug($"CacheTimer elapsed, no archive activity for vault {workspaceName}. Unloading CachedArchive - cache contained { nodeCache.Count} items.");
            
            Unload();
            // The timer auto-resets by default. Stopping it here keeps it from unloading an
            // already empty cache again on every interval.
            cacheTimer?.Stop();
        }

        protected void ResetCacheTimer()
        {
            // Stop followed by Start restarts the full interval. Calling Start alone on a running
            // timer would not restart the countdown.
            cacheTimer?.Stop();
            cacheTimer?.Start();
        }

        #region ICachedArchive

        public bool OpenContinuousDatabaseConnection()
        {
            lock (unitOfWorkLockObject)
            {
                // While this connection is set, every operation shares it and none of them
                // disposes it. Only CloseContinuousDatabaseConnection disposes it. Always returns
                // true.
                continuousDatabaseConnection = GetUnitOfWork(workspaceName);
                return true;
            }
        }

        public bool CloseContinuousDatabaseConnection()
        {
            lock (unitOfWorkLockObject)
            {
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }

        #endregion

        #region IArchive

        // FILE OPERATIONS //

        /// <summary>
        /// Add file to cache and database
        /// </summary>
        /// <param name="fileNnode"></param>
        /// <returns>true if added succesfully</returns>
        public bool AddFile(IO.IFileNode fileNnode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                // A using over null is legal in C# and disposes nothing, so a unit of work made
                // for this call alone is disposed when the block ends, while the shared continuous
                // connection stays open until CloseContinuousDatabaseConnection. Every database
                // method in this class repeats this pattern, and unitOfWork is still used inside
                // the block even when the using holds null.
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var node = new Node(fileNnode, workspaceName);
                    unitOfWork.Nodes.Add(node);
                    // The cache is written only when exactly one row was saved. A Complete that
                    // saves nothing still ends with true, because false is returned only when an
                    // exception is thrown.
                    if(unitOfWork.Complete() == 1)
                    {
                        nodeCache.Set(node);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding file failed", e);
                return false;
            }
        }

        /// <summary>
        /// Add files to cache and database
        /// </summary>
        /// <param name="fileNodes">File nodes to add</param>
        /// <returns>true if added succesfully</returns>
        public bool AddFiles(IEnumerable<IO.IFileNode> fileNodes)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var nodes = new List<Node>();
                    foreach (var file in fileNodes)
                    {
                        var node = new Node(file, workspaceName);
                        nodes.Add(node);
                    }
                    unitOfWork.Nodes.AddRange(nodes);
                    // When any row is saved, the whole batch is put into the cache, not only the
                    // rows that were written.
                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.SetRange(nodes);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding files failed", e);
                return false;
            }
        }


        /// <summary>
        /// Update file in cache and database, or add it if it's not in the archive
        /// </summary>
        /// <param name="path">Path of the file to update</param>
        /// <param name="fileNnode">Node whose metadata will be used for the update</param>
        /// <returns>true if added succesfully</returns>
        public bool UpdateFile(IO.Path.IPath path, IO.IFileNode fileNnode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    bool node_is_tracked = false;

                    Node node;
                    if (!nodeCache.TryGet(path.Key, out node))
                    {
                        node = unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName);
                        if (node != null)
                        {
                            // A node read through this unit of work is already tracked by it, so
                            // the tracking check below is skipped for it. Only nodes that came
                            // from the cache need to be attached.
                            node_is_tracked = true;
                        }
                    }

                    if (node == null)
                    {
                        // Falls back to an insert when neither the cache nor the database has the
                        // path. AddFile opens its own unit of work, and the one opened here is
                        // still disposed when the method returns.
                        return AddFile(fileNnode);
                    }

                    node.Update(fileNnode);
                    if (!node_is_tracked && !unitOfWork.Nodes.IsTracked(node))
                    {
                        unitOfWork.Nodes.TryTracking(node);
                    }

                    unitOfWork.Nodes.Update(node);
                    
                    if(unitOfWork.Complete() == 1)
                    {
                        nodeCache.Update(node);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Updating file failed", e);
                return false;
            }
        }

        /// <summary>
        /// Update files in cache and database, or add them if it's not in the archive
        /// </summary>
        /// <param name="filesToUpdate">List of key (path)-value (file node) pairs to update</param>
        /// <returns>true if updated succesfully</returns>
        public bool UpdateFiles(IEnumerable<KeyValuePair<IO.Path.IPath, IO.IFileNode>> filesToUpdate)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var nodesToAdd = new List<IO.IFileNode>();
                    var nodesToUpdate = new List<Node>();

                    foreach (var path_node_pair in filesToUpdate)
                    {
                        Node node;
                        // Only the cache is consulted here; there is no database lookup as in
                        // UpdateFile. A path that is missing from the cache, for example after the
                        // idle unload, is sent to AddFiles as a new entry.
                        if (nodeCache.TryGet(path_node_pair.Key.Key, out node))
                        {
                            node.Update(path_node_pair.Value);
                            nodesToUpdate.Add(node);
                        }
                        else
                        {
                            nodesToAdd.Add(path_node_pair.Value);
                        }
                    }

                    // Nodes taken from the cache were not loaded through this unit of work. They
                    // must be attached before UpdateRange, or their changes are not written.
                    foreach(Node node in nodesToUpdate)
                    {
                        if (!unitOfWork.Nodes.IsTracked(node))
                        {
                            unitOfWork.Nodes.TryTracking(node);
                        }
                    }

                    // AddFiles gets its own unit of work, or the shared connection, and commits
                    // before the updates below. Its result is not checked, so a failed add does
                    // not change the value this method returns.
                    AddFiles(nodesToAdd);
                    unitOfWork.Nodes.UpdateRange(nodesToUpdate);

                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.UpdateRange(nodesToUpdate);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Updating files failed", e);
                return false;
            }
        }

        /// <summary>
        /// Rename file in cache and database
        /// </summary>
        /// <param name="oldPath">Current path of the file to rename</param>
        /// <param name="newPath">New path to apply</param>
        /// <returns>true if renamed succesfully</returns>
        public bool RenameFile(IO.Path.IPath oldPath, IO.Path.IPath newPath)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    bool node_is_tracked = false;
                    Node node;
                    if (!nodeCache.TryGet(oldPath.Key, out node))
                    {
                        node = unitOfWork.Nodes.GetByPathKey(oldPath.Key, workspaceName);
                        if (node != null)
                        {
                            node_is_tracked = true;
                        }
                    }
                    if (node == null)
                    {
                        // This throw is caught by the catch below the try, so a rename of an
                        // unknown path is logged and returns false. The caller never sees this
                        // exception.
                        throw new ArchiveNodeNotFoundExceptions($"Couldn't find the node {oldPath.Relative} in the cache or in the database " + workspaceName);
                    }

                    node.Path = newPath.Relative;
                    node.PathKey = newPath.Key;

                    if (!node_is_tracked && !unitOfWork.Nodes.IsTracked(node))
                    {
                        unitOfWork.Nodes.TryTracking(node);
                    }

                    unitOfWork.Nodes.Update(node);
                    if(unitOfWork.Complete() == 1)
                    {
                        nodeCache.Remove(oldPath.Key, out Node oldNode, false);
                        nodeCache.Set(node);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Rename file failed", e);
                return false;
            }
        }

        /// <summary>
        /// Remove file from cache and database
        /// </summary>
        /// <param name="path">Path of the file to remove</param>
        /// <returns>true if removed successfully or the file is not present in the databes and the cache</returns>
        public bool RemoveFile(IO.Path.IPath path)
        {
            try {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    unitOfWork.Nodes.DeleteByPathKey(path.Key, workspaceName);
                    unitOfWork.Complete();
                    Node a;
                    nodeCache.Remove(path.Key, out a, false);
                    nodeCache.SaveChanges();
                }
                return true;
            }
            catch(Exception e)
            {
               bool isInDatabase = false;
               bool isInCache = false;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    if(unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName) != null)
                    {
                        isInDatabase = true;
                    }
                }

                Node a;

                if(nodeCache.TryGet(path.Key, out a))
                {
                    isInCache = true;
                }

                if (!isInCache && !isInDatabase)
                {
                    //already removed
                    return true;
                }

                if(isInCache != isInDatabase)
                {
                    string cacheNotDatabaseString = isInCache ?
                        "was found in the cache but not in the database" :
                        "was found in the database but not in the cache";
                    // This throw comes from inside the catch block, so it reaches the caller. The
                    // outcomes are: absent from both cache and database returns true, present in
                    // only one throws, and present in both returns false.
                    throw new ArchiveCacheAndDatabaseNotInSyncException(string.Format("Node with path:{0} " + cacheNotDatabaseString, path.Relative));
                }

                log.Debug("Remove file failed", e);
                return false;
            }
        }

        /// <summary>
        /// Remove files from cache and database
        /// </summary>
        /// <param name="pPaths">List of file-node paths to remove</param>
        /// <returns>true if added succesfully or the file is not in the database and cache</returns>
        public bool RemoveFiles(IEnumerable<IO.Path.IPath> pPaths)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName); 
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    foreach (IO.Path.IPath path in pPaths)
                    {
                        unitOfWork.Nodes.DeleteByPathKey(path.Key, workspaceName);
                    }
                    unitOfWork.Complete();

                    // pPaths is enumerated twice, once for the database and once for the cache. A
                    // lazy sequence must give the same paths on each pass.
                    nodeCache.RemoveRange(pPaths.Select(p => p.Key));
                    nodeCache.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove files failed", e);
                return false;
            }
        }

        // DIRECTORY OPERATIONS //

        /// <summary>
        /// Add directory to cache and database
        /// </summary>
        /// <param name="directoryNode"></param>
        /// <returns>true if added succesfully</returns>
        public bool AddDirectory(IO.IDirectoryNode directoryNode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var node = new Node(directoryNode, workspaceName);
                    unitOfWork.Nodes.Add(node);
                    if(unitOfWork.Complete() == 1)
                    {
                        nodeCache.Set(node);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding directory failed", e);
                return false;
            }
        }

        /// <summary>
        /// Add directories to cache and database
        /// </summary>
        /// <param name="directoryNodes">Directory nodes to add</param>
        /// <returns>true if added succesfully</returns>
        public bool AddDirectories(IEnumerable<IO.IDirectoryNode> directoryNodes)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var nodes = new List<Node>();
                    foreach (var directory in directoryNodes)
                    {
                        var node = new Node(directory, workspaceName);
                        nodes.Add(node);
                    }
                    unitOfWork.Nodes.AddRange(nodes);
                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.SetRange(nodes);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding directory failed", e);
                return false;
            }
        }


        /// <summary>
        /// Update directory in cache and database, or add it if it's not in the archive
        /// </summary>
        /// <param name="path">Path of the directory to update</param>
        /// <param name="directoryNode">Node whose metadata will be used for the update</param>
        /// <returns>true if added succesfully</returns>
        public bool UpdateDirectory(IO.Path.IPath path, IO.IDirectoryNode directoryNode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    bool node_is_tracked = false;
                    Node node;
                    if (!nodeCache.TryGet(path.Key, out node))
                    {
                        node = unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName);
                        if (node != null)
                        {
                            node_is_tracked = true;
                        }
                    }

                    if (node == null)
                    {
                        return AddDirectory(directoryNode);
                    }

                    node.Update(directoryNode);

                    if (!node_is_tracked && !unitOfWork.Nodes.IsTracked(node))
                    {
                        unitOfWork.Nodes.TryTracking(node);
                    }

                    unitOfWork.Nodes.Update(node);
                    if (unitOfWork.Complete() == 1)
                    {
                        nodeCache.Update(node);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Updating directory failed", e);
                return false;
            }
        }

        /// <summary>
        /// Update directories in cache and database, or add them if it's not in the archive
        /// </summary>
        /// <param name="directoriesToUpdate">List of key (path)-value (directory node) pairs to update</param>
        /// <returns>true if updated succesfully</returns>
        public bool UpdateDirectories(IEnumerable<KeyValuePair<IO.Path.IPath, IO.IDirectoryNode>> directoriesToUpdate)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    var nodesToAdd = new List<IO.IDirectoryNode>();
                    var nodesToUpdate = new List<Node>();

                    foreach (var path_node_pair in directoriesToUpdate)
                    {
                        Node node;
                        if (nodeCache.TryGet(path_node_pair.Key.Key, out node))
                        {
                            node.Update(path_node_pair.Value);
                            nodesToUpdate.Add(node);
                        }
                        else
                        {
                            nodesToAdd.Add(path_node_pair.Value);
                        }
                    }

                    foreach(Node node in nodesToUpdate)
                    {
                        if (!unitOfWork.Nodes.IsTracked(node))
                        {
                            unitOfWork.Nodes.TryTracking(node);
                        }
                    }

                    AddDirectories(nodesToAdd);
                    unitOfWork.Nodes.UpdateRange(nodesToUpdate);

                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.UpdateRange(nodesToUpdate);
                        nodeCache.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Updating directories failed", e);
                return false;
            }
        }

        /// <summary>
        /// Rename directory in cache and database
        /// </summary>
        /// <param name="oldPath">Current path of the directory to rename</param>
        /// <param name="newPath">New path to apply</param>
        /// <returns>true if renamed succesfully</returns>
        public bool RenameDirectory(IO.Path.IPath oldPath, IO.Path.IPath newPath)
        {
            throw new NotImplementedException();         
        }

        /// <summary>
        /// Remove directory from cache and database
        /// </summary>
        /// <param name="path">Path of the directory to remove</param>
        /// <returns>true if removed succesfully, or if the directory is not in the database and cache</returns>
        public bool RemoveDirectory(IO.Path.IPath path)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    unitOfWork.Nodes.DeleteTreeByPathKey(path.Key, workspaceName);
                    unitOfWork.Complete();
                    Node a;
                    nodeCache.Remove(path.Key, out a, false);
                    var removed = new List<string>();
                    // Matching keys are collected first and removed after the loop, so the cache
                    // is not changed while its keys are being enumerated.
                    foreach (var key in nodeCache.Keys)
                    {
                        // Child keys are matched by the directory key with any trailing slashes
                        // removed, followed by the platform separator. For example, "docs/"
                        // becomes "docs\" on Windows, so "docs\a.txt" matches and "docs2\a.txt"
                        // does not. StringComparison.Ordinal makes the match case-sensitive, and
                        // only keys written with Path.DirectorySeparatorChar are found.
                        string searchString = path.Key.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                        if (key.StartsWith(searchString, StringComparison.Ordinal))
                        {
                            removed.Add(key);
                        }
                    }
                    // ToList enumerates the whole result of RemoveRange and then discards the
                    // list.
                    nodeCache.RemoveRange(removed).ToList();
                    nodeCache.SaveChanges();
                }
                return true;
            }
            catch(Exception e)
            {
                bool isInDatabase = false;
                bool isInCache = false;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    if (unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName) != null)
                    {
                        isInDatabase = true;
                    }
                }

                Node a;

                if (nodeCache.TryGet(path.Key, out a))
                {
                    isInCache = true;
                }

                if (!isInCache && !isInDatabase)
                {
                    //already removed
                    return true;
                }

                if (isInCache != isInDatabase)
                {
                    string cacheNotDatabaseString = isInCache ?
                        "was found in the cache but not in the database" :
                        "was found in the database but not in the cache";
                    throw new ArchiveCacheAndDatabaseNotInSyncException(string.Format("Node with path:{0} " + cacheNotDatabaseString, path.Relative));
                }

                log.Debug("Remove directory failed", e);
                return false;
            }
        }

        /// <summary>
        /// Remove directories from cache and database
        /// </summary>
        /// <param name="pPaths">List of directory-node paths to remove</param>
        /// <returns>true if added succesfully or the file is not in the database and cache</returns>
        public bool RemoveDirectories(IEnumerable<IO.Path.IPath> pPaths)
        {
            try
            {
                var unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    // A path with a null or empty Relative is taken as the workspace root. The
                    // whole node table is truncated and the cache is cleared, and any other paths
                    // in the list are not processed one by one. Truncate is called without the
                    // workspace name.
                    if (pPaths.Any(p => string.IsNullOrEmpty(p.Relative)))
                    {
                        unitOfWork.Nodes.Truncate();
                        unitOfWork.Complete();
                        nodeCache.Clear();
                        nodeCache.SaveChanges();
                    }
                    else
                    {
                        foreach (IO.Path.IPath path in pPaths)
                        {
                            unitOfWork.Nodes.DeleteTreeByPathKey(path.Key, workspaceName);
                            // Complete runs once per path, so deletions for earlier paths stay
                            // committed if a later path throws. The method then returns false with
                            // a partial removal in place.
                            unitOfWork.Complete();

                            Node a;
                            nodeCache.Remove(path.Key, out a, false);
                            var removed = new List<string>();
                            foreach (var key in nodeCache.Keys)
                            {
                                string searchString = path.Key.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                                if (key.StartsWith(searchString, StringComparison.Ordinal))
                                {
                                    removed.Add(key);
                                }
                            }
                            nodeCache.RemoveRange(removed).ToList();
                            nodeCache.SaveChanges();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove Directories failed", e);
                return false;
            }
        }

        // NODE OPERATIONS //

        /// <summary>
        /// Add node to cache and database
        /// </summary>
        /// <param name="node"></param>
        /// <returns>true if added succesfully</returns>
        public bool AddNode(IO.INodeInfo node)
        {
            ResetCacheTimer();

            // Any node whose Type is not File is handled as a directory.
            if (node.Type == IO.NodeType.File)
            {
                var fileNode = node as IO.IFileNode;
                return AddFile(fileNode);
            }

            var directoryNode = node as IO.IDirectoryNode;
            return AddDirectory(directoryNode);
        }

        /// <summary>
        /// Add nodes to cache and database
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns>true if added succesfully</returns>
        public bool AddNodes(IEnumerable<IO.INodeInfo> nodes)
        {
            ResetCacheTimer();

            var fileNodes = nodes.Where(n => n is IO.IFileNode).Select(n => n as IO.IFileNode);
            var directoryNodes = nodes.Where(n => n is IO.IDirectoryNode).Select(n => n as IO.IDirectoryNode);

            // The single & runs both calls even when the first fails. Each node is routed by the
            // interface it implements.
            return AddFiles(fileNodes) & AddDirectories(directoryNodes);
        }

        /// <summary>
        /// Update node in cache and database, or add it if it's not in the archive
        /// </summary>
        /// <param name="node">Node whose metadata will be used for the update</param>
        /// <returns></returns>
        public bool UpdateNode(IO.INodeInfo node)
        {
            ResetCacheTimer();
            return UpdateNode(node.Path, node);
        }

        /// <summary>
        /// Update nodes in cache and database, or add them if they're not in the archive
        /// </summary>
        /// <param name="nodes">List of nodes to update</param>
        /// <returns></returns>
        public bool UpdateNodes(IEnumerable<IO.INodeInfo> nodes)
        {
            ResetCacheTimer();

            // ToDictionary throws ArgumentException when two nodes share an equal Path. This call
            // is outside any try, so the exception reaches the caller.
            Dictionary<IO.Path.IPath, IO.INodeInfo> dictionary = nodes.ToDictionary(n => n.Path, n => n);
            return UpdateNodes(dictionary);
        }

        /// <summary>
        /// Update a node in cache and database, or add it if it's not in the archive
        /// </summary>
        /// <param name="path">Path of the node to update</param>
        /// <param name="node">Node to update</param>
        /// <returns>true if updated succesfully</returns>
        public bool UpdateNode(IO.Path.IPath path, IO.INodeInfo node)
        {
            ResetCacheTimer();

            if (node.Type == IO.NodeType.File)
            {
                var fileNode = node as IO.IFileNode;
                return UpdateFile(path, fileNode);
            }

            var directoryNode = node as IO.IDirectoryNode;
            return UpdateDirectory(path, directoryNode);
        }

        /// <summary>
        /// Update nodes in cache and database, or add them if they're not in the archive
        /// </summary>
        /// <param name="nodes">Key (path)-value (node) pairs to update</param>
        /// <returns>true if updated successfully</returns>
        public bool UpdateNodes(IEnumerable<KeyValuePair<IO.Path.IPath, IO.INodeInfo>> nodes)
        {
            ResetCacheTimer();

            var fileNodes = nodes.Where(kv => kv.Value is IO.IFileNode)
                .ToDictionary(kv => kv.Key, kv => kv.Value as IO.IFileNode);
            var directoryNodes = nodes.Where(kv => kv.Value is IO.IDirectoryNode)
                .ToDictionary(kv => kv.Key, kv => kv.Value as IO.IDirectoryNode);

            return UpdateFiles(fileNodes) & UpdateDirectories(directoryNodes);
        }

        /// <summary>
        /// Remove node from cache and database
        /// </summary>
        /// <param name="node">Node to remove</param>
        /// <returns>true if removed successfully, or if the node is not in the database and cache</returns>
        public bool RemoveNode(IO.INodeInfo node)
        {
            ResetCacheTimer();

            if (node.Type == IO.NodeType.File)
            {
                return RemoveFile(node.Path);
            }

            return RemoveDirectory(node.Path);
        }

        /// <summary>
        /// Remove nodes from cache and database
        /// </summary>
        /// <param name="nodes">List of nodes to remove</param>
        /// <returns>true if removed successfully, or if the nodes are not in the database and cache</returns>
        public bool RemoveNodes(IEnumerable<IO.INodeInfo> nodes)
        {
            ResetCacheTimer();

            var filePaths = nodes.Where(n => n is IO.IFileNode).Select(n => n.Path);
            var directoryPaths = nodes.Where(n => n is IO.IDirectoryNode).Select(n => n.Path);

            // Both removals run even when the file removal fails.
            return RemoveFiles(filePaths) & RemoveDirectories(directoryPaths);
        }

        /// <summary>
        /// Try to get a node from cache
        /// </summary>
        /// <param name="path">Path of the node to get</param>
        /// <param name="node">Node to fill with the Unity Node from cache</param>
        /// <returns>true if the node was found</returns>
        public bool TryGetNode(IO.Path.IPath path, out IO.INodeInfo node)
        {
            ResetCacheTimer();
            node = null;
            // Lookups read only the cache and never fall back to the database. After an idle
            // unload, or before Load, they return false for every path.
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                node = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                node = new ArchiveFileNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            // Node types other than File and Directory return false with node left null.
            return false;
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// Try to get a node from cache
        /// </summary>
        /// <param name="path">Path of the node to get</param>
        /// <param name="node">Node to fill with the Unity Node from cache</param>
        /// <returns>true if the node was found</returns>
        public bool TryGetNodeWithCasing(IO.Path.IPath path, out IO.INodeInfo node)
        {
            ResetCacheTimer();
            node = null;
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                node = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                node = new ArchiveFileNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Try to get a file node from cache
        /// </summary>
        /// <param name="path">Path of the file to get</param>
        /// <param name="fileNode">File node to fill with the Unity File Node from cache</param>
        /// <returns>true if the file file node was found</returns>
        public bool TryGetFileNode(IO.Path.IPath path, out IO.IFileNode fileNode)
        {
            ResetCacheTimer();
            fileNode = null;
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                // Finding the wrong kind of node throws ArchiveWrongNodeTypeException instead of
                // returning false. This also applies to TryGetDirectoryNode and to the ancestor
                // walk in TryGetDeepestParentForPath.
                throw new ArchiveWrongNodeTypeException($"Node [{_node.ToString()}] is a Directory but expected a File");
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                fileNode = new ArchiveFileNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            return false;
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// Try to get a file node from cache
        /// </summary>
        /// <param name="path">Path of the file to get</param>
        /// <param name="fileNode">File node to fill with the Unity File Node from cache</param>
        /// <returns>true if the file file node was found</returns>
        public bool TryGetFileNodeWithCasing(IO.Path.IPath path, out IO.IFileNode fileNode)
        {
            ResetCacheTimer();
            fileNode = null;
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                throw new ArchiveWrongNodeTypeException($"Node [{_node.ToString()}] is a Directory but expected a File");
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                fileNode = new ArchiveFileNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to get a directory node from cache
        /// </summary>
        /// <param name="path">Path of the directory to get</param>
        /// <param name="directoryNode">Directory node to fill with the Unity Directory Node from cache</param>
        /// <returns>true if directory node was found</returns>
        public bool TryGetDirectoryNode(IO.Path.IPath path, out IO.IDirectoryNode directoryNode)
        {
            ResetCacheTimer();
            directoryNode = null;
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                throw new ArchiveWrongNodeTypeException($"Node {_node.ToString()} is a file but should be an directory");
            }
            return false;
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// Try to get a directory node from cache
        /// </summary>
        /// <param name="path">Path of the directory to get</param>
        /// <param name="directoryNode">Directory node to fill with the Unity Directory Node from cache</param>
        /// <returns>true if directory node was found</returns>
        public bool TryGetDirectoryNodeWithCasing(IO.Path.IPath path, out IO.IDirectoryNode directoryNode)
        {
            ResetCacheTimer();
            directoryNode = null;
            if (!nodeCache.TryGet(path.Key, out Node _node))
            {
                return false;
            }
            if (_node == null)
            {
                return false;
            }
            if (_node.GetNodeType() == IO.NodeType.Directory)
            {
                directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), _node);
                return true;
            }
            else if (_node.GetNodeType() == IO.NodeType.File)
            {
                throw new ArchiveWrongNodeTypeException($"Node {_node.ToString()} is a file but should be an directory");
            }
            return false;
        }

        /// <summary>
        /// Get the number of items in a directory from cache
        /// </summary>
        /// <param name="path">Path of the directory to count</param>
        /// <returns>the number of children in the directory</returns>
        public long GetDirectoryChildCount(IO.Path.IPath path)
        {
            ResetCacheTimer();
            // Counts only the direct children, meaning cached entries whose ParentKey equals this
            // key. Returns 0 when the cache is unloaded.
            var children = nodeCache.GetAllFromKey<string>(path.Key, PARENT_KEY_KEYSTORE_NAME);
            return children.Count();
        }

        /// <summary>
        ///  NOT IMPLEMENTED
        /// </summary>
        /// <param name="path"></param>
        /// <param name="pAcls"></param>
        /// <returns></returns>
        public IEnumerable<IO.INodeInfo> GetDirectoryChildrenWithPermission(IO.Path.IPath path, List<Acl> pAcls)
        {
            //Due to some reconstruction of the databasemodel with the releation-db implementation, there is no longer an access to the Acls from
            // because the acl-permission are store in a separate object<->properties table and are no longer in the unity object. If we want to keep this funtionality we need to rework the reconstruct in cachedArchiveCreateChildrenNodesBecauseChildrenOfmAltMappedNodeAlsoNeedsPermission;
            throw new NotImplementedException("If we want to implement this we need to get the acls whitout resolving the global unity ");
        }

        /// <summary>
        ///  NOT IMPLEMENTED
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="pAcls"></param>
        /// <returns></returns>
        public IEnumerable<IO.INodeInfo> GetDirectoriesChildrenWithPermission(List<IO.Path.IPath> paths, List<Acl> pAcls)
        {
            //Due to some reconstruction of the databasemodel with the releation-db implementation, there is no longer an access to the Acls from
            // because the acl-permission are store in a separate object<->properties table and are no longer in the unity object. If we want to keep this funtionality we need to rework the reconstruct in cachedArchiveCreateChildrenNodesBecauseChildrenOfmAltMappedNodeAlsoNeedsPermission;
            ResetCacheTimer();
            // This is an iterator, so nothing in the method body runs until the result is
            // enumerated, including the timer reset above. The first path then throws
            // NotImplementedException from GetDirectoryChildrenWithPermission. An empty list
            // yields nothing and does not throw.
            foreach (var path in paths)
            {
                foreach (var child in GetDirectoryChildrenWithPermission(path, pAcls))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Checks whether the archive has the same amount of nodes in cache and database
        /// </summary>
        /// <returns>true if the number of nodes in cache and database are the same</returns>
        public bool Validate()
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    int nodesCountDB = unitOfWork.Nodes.Count();
                    int nodesCountCache = nodeCache.Count;
                    // After an idle unload the cache count is 0, so this returns false unless the
                    // database is empty too. Any exception also gives false.
                    return nodesCountDB == nodesCountCache;
                }
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Count items in the cached archive
        /// </summary>
        /// <returns>the number of items in the cached archive</returns>
        public long Count()
        {
            ResetCacheTimer();
            try
            {
                // Returns the cached count, not the database count, and -1 if reading it throws.
                return nodeCache.Count;
            }
            catch(Exception)
            {
                return -1;
            }          
        }

        /// <summary>
        /// Clears the entire archive cache and database
        /// </summary>
        /// <returns>true if cleared successfully</returns>
        public bool Clear()
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    unitOfWork.Nodes.Truncate();
                    unitOfWork.Complete();
                }
                // The cache is cleared only after the truncate has been committed, so a database
                // failure leaves the cached entries in place for the check in the catch.
                nodeCache.Clear();
                nodeCache.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                bool isDBEmpty = true;
                bool isCacheEmpty = true;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
                using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
                {
                    // Like the other recovery paths, this check opens its own unit of work outside
                    // any try. A database failure here propagates to the caller.
                    if (unitOfWork.Nodes.Count(n => true) > 0)
                    {
                        isDBEmpty = false;
                    }
                }

                if (nodeCache.Objects.Count() > 0)
                {
                    isCacheEmpty = false;
                }
                
                if (isDBEmpty && isCacheEmpty)
                {
                    return true;
                }

                // Reaching this point means exactly one store still holds entries, and that
                // mismatch is raised to the caller. When both are still non-empty, the method
                // returns false.
                if (isDBEmpty != isCacheEmpty)
                {
                    string cacheNotDatabaseString = !isDBEmpty ?
                        "the database is not empty" :
                        "the cache is not empty";
                    throw new ArchiveCacheAndDatabaseNotInSyncException(string.Format("Clear archive failed: " + cacheNotDatabaseString));
                }
                return false;
            }
        }

        /// <summary>
        /// Get many nodes at once
        /// </summary>
        /// <param name="paths">List of paths of nodes to get</param>
        /// <param name="foundNodes">Nodes found</param>
        /// <param name="errorsOnNodePaths">Map of all nodes not found with corresponding error code</param>
        public void GetNodes(List<IO.Path.IPath> paths, out List<IO.INodeInfo> foundNodes,
            out Dictionary<IO.Path.IPath, ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<IO.INodeInfo>();
            errorsOnNodePaths = new Dictionary<IO.Path.IPath, ResponseCode>();
            IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);
            using (unitOfWork == continuousDatabaseConnection ? null : unitOfWork)
            {
                foreach (var path in paths)
                {
                    try
                    {
                        // Reads from the database, not the cache, so this works while the cache is
                        // unloaded. A duplicate path that is found is added to foundNodes once per
                        // occurrence. A failing path keeps only its first error code. Exceptions
                        // from opening the unit of work are not caught.
                        Node node = unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName);
                        if (node == null)
                        {
                            if (!errorsOnNodePaths.ContainsKey(path))
                            {
                                errorsOnNodePaths.Add(path, ResponseCode.ArchiveNodeDoesNotExistError);
                            }
                            continue;
                        }
                        if (node != null)
                        {
                            if (node.GetNodeType() == IO.NodeType.Directory)
                            {
                                foundNodes.Add(new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), node));
                            }
                            else if (node.GetNodeType() == IO.NodeType.File)
                            {
                                foundNodes.Add(new ArchiveFileNode(new ArchiveRootNode(root.Path), node));
                            }
                        }
                    }
                    catch (global::Messaging.SyncException sEx)
                    {
                        if (!errorsOnNodePaths.ContainsKey(path))
                        {
                            errorsOnNodePaths.Add(path, sEx.Code);
                        }
                    }
                    catch (Exception)
                    {
                        if (!errorsOnNodePaths.ContainsKey(path))
                        {
                            errorsOnNodePaths.Add(path, ResponseCode.Error);
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// Tries to get the closest parent directory node
        /// </summary>
        /// <param name="pPath">path of whose parent we want to get</param>
        /// <param name="parentNode">found parent node directory</param>
        /// <returns>true if the parent was found</returns>
        public bool TryGetDeepestParentForPath(IO.Path.IPath pPath, out IO.IDirectoryNode parentNode)
        {
            ResetCacheTimer();
            parentNode = null;
            // Top-level paths have no parent directory to look for and return false at once.
            if (pPath.Parent == null || pPath.Parent.Relative == "")
            {
                return false;
            }
            IO.Path.IPath currentParent = pPath.Parent;
            // The walk starts at the immediate parent and stops before the root. For example, for
            // "a/b/c.txt" it checks "a/b" and then "a". Only cached directories are found.
            while (currentParent.Relative != "")
            {                
                if (TryGetDirectoryNode(currentParent, out IO.IDirectoryNode directoryNode))
                {
                    parentNode = directoryNode;
                    return true;
                }
                else
                {
                    currentParent = currentParent.Parent;
                }
            }
            return false;
        }
        #endregion

        #region Disposal
        public void Dispose()
        {
             Dispose(true);
             GC.SuppressFinalize(this);
        }

         /// <summary>
         /// see https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
         /// </summary>
         /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing. After disposal nodeCache is null, so any member
            // that uses the cache throws.
            if (disposed) return;
            if (disposing)
            {
                // Free any other managed objects here.
                nodeCache?.Dispose();
                nodeCache = null;
                cacheTimer?.Dispose();
            }
            // This runs on both the Dispose and the finalizer paths. The finalizer path skips the
            // managed objects but still detaches the handler.
            if (cacheTimer != null) cacheTimer.Elapsed -= CacheTimer_Elapsed;
            disposed = true;
        }

        ~CachedArchive()
        {
            // The finalizer path never touches nodeCache or disposes the timer.
            Dispose(false);
        }
        #endregion
    }
}
