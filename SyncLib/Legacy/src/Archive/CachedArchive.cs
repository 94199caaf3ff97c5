/*
 * Keeps one workspace's file and directory nodes in a database and mirrors them in an in-memory
 * cache that can be searched by path key, path, parent, parent key and a combined hash-and-size
 * key. Load fills the cache from the database. The write methods change the database through a
 * unit of work first, then apply the same change to the cache once the commit reports written
 * rows. Lookups such as TryGetNode, GetDirectoryChildren and GetFileByHashAndSize read only the
 * cache, while GetNodes queries the database. A unit of work is created and disposed per call
 * unless a continuous connection is open, in which case all calls share that one.
 */
using IO;
using IO.Path;
using Logging;
using DB.UnifOfWork;
using Messaging.Enum;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using SyncLib.EventFilter;
using SyncLib.Indexing;
using SyncLib.Utilities;
using SyncLib.Utils.Loading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyncLib.Archive
{
    /// <summary>
    /// Represents the basic Archive functionalities like adding removing and updating a file or directory node.
    /// </summary>
    public abstract class CachedArchive : IArchive, IDisposable, ILoadable
    {
        #region Events

        /// <summary>
        /// Raised at the end of a Load attempt chain: after a successful load with the elapsed time
        /// and a null exception, or after the last retry fails with that exception.
        /// </summary>
        public event EventHandler<LoadedEventArgs> Loaded;

        #endregion

        #region Members
        /// <summary>
        /// The error paths in Load use log?., while every other method calls log.Debug directly.
        /// </summary>
        private readonly ILog log = LogManager.GetClassLogger(typeof(CachedArchive));

        /// <summary>
        /// Represents the root path on the the file System.
        /// </summary>
        private readonly IRootNode root;

        /// <summary>
        /// These keystore names come from nameof, so they equal the Node property names. SetupCache
        /// registers them, and the cache lookups pass them back in.
        /// </summary>
        const string PATH_KEY_KEYSTORE_NAME = nameof(Node.PathKey);

        const string PATH_KEYSTORE_NAME = nameof(Node.Path);

        const string PARENT_KEYSTORE_NAME = nameof(Node.Parent);

        const string PARENT_KEY_KEYSTORE_NAME = nameof(Node.ParentKey);

        /// <summary>
        /// Names the keystore whose key is the hash text followed directly by the size text.
        /// GetFileByHashAndSize builds its lookup key with the same concatenation.
        /// </summary>
        const string HASH_AND_SIZE_KEYSTORE_NAME = "HashAndSize";

        /// <summary>
        /// Every Node built here gets this workspace name, and every database query takes it, so
        /// rows stay scoped to one workspace. The empty initializer is always overwritten by the
        /// constructor.
        /// </summary>
        private readonly string workspaceName = "";

        /// <summary>
        /// Not readonly because Dispose sets it to null. After disposal, any member that reaches
        /// the cache throws NullReferenceException.
        /// </summary>
        private BraberiaCache<string, Node> nodeCache;

        /// <summary>
        /// Guards the continuousDatabaseConnection field in GetCorrectUnitOfWork,
        /// OpenContinuousDatabaseConnection and CloseContinuousDatabaseConnection.
        /// </summary>
        private readonly object unitOfWorkLockObject = new object();

        /// <summary>
        /// When non-null, each operation uses this single unit of work and does not dispose it.
        /// When null, each operation creates its own unit of work from GetUnitOfWork and disposes
        /// it at the end of its using block.
        /// </summary>
        private IWorkspaceUnitOfWork continuousDatabaseConnection;

        /// <summary>
        /// Set to false when a load attempt starts and to true only after the cache has been
        /// filled, so it stays false after a failed load.
        /// </summary>
        public bool IsLoaded { get; protected set; }

        protected bool disposed = false;

        /// <summary>
        /// Subclasses supply the database access. A unit of work returned here for a single call is
        /// disposed by that call unless it was opened as the continuous connection.
        /// </summary>
        protected abstract IWorkspaceUnitOfWork GetUnitOfWork(string workspaceName);
        #endregion


        #region Constructor

        /// <summary>
        /// Only builds and indexes an empty cache. Load or LoadAsync must run before the
        /// cache-backed lookups can find anything that was stored earlier.
        /// </summary>
        public CachedArchive(IRootNode rootPath, string workspaceName)
        {
            root = rootPath;
            this.workspaceName = workspaceName;

            SetupCache();
        }

        /// <summary>
        /// Returns the shared continuous connection when one is open; otherwise it asks the
        /// subclass for a new unit of work. The lock covers only the field check, so creating a new
        /// unit of work happens outside it.
        /// </summary>
        private IWorkspaceUnitOfWork GetCorrectUnitOfWork(string workspaceName)
        {
            lock (unitOfWorkLockObject)
            {
                if (continuousDatabaseConnection != null) return continuousDatabaseConnection;
            }
            return GetUnitOfWork(workspaceName);
        }

        /// <summary>
        /// Creates the cache and registers one default key and five alternate keystores, so the
        /// same Node can be found by PathKey, Path, ParentKey, Parent, or hash plus size.
        /// </summary>
        private void SetupCache()
        {
            nodeCache = new BraberiaCache<string, Node>(new BraberiaCacheDesc()
            {
                ReturnCopies = true,
                SaveChangedExplicit = false
            });

            // Lookups that pass no keystore name, such as nodeCache.TryGet(path.Key, ...), search
            // by this PathKey key.
            nodeCache.SetDefaultKeyFunction(e => e.PathKey);
            nodeCache.AddAltKeystore<string>(PATH_KEYSTORE_NAME, (k, n) => n.Path);
            nodeCache.AddAltKeystore<string>(PATH_KEY_KEYSTORE_NAME, (k, n) => n.PathKey);
            nodeCache.AddAltKeystore<string>(PARENT_KEY_KEYSTORE_NAME, (k, n) => n.ParentKey);
            nodeCache.AddAltKeystore<string>(PARENT_KEYSTORE_NAME, (k, n) => n.Parent);
            // Hash and size are joined with no separator: a hash "ab12" with size 300 gives the
            // key "ab12300".
            nodeCache.AddAltKeystore<string>(HASH_AND_SIZE_KEYSTORE_NAME, (k, n) => n.Hash.ToString() + n.Size.ToString());
        }
        #endregion

        #region Load

        /// <summary>
        /// The public entry point allows five retries after the first attempt.
        /// </summary>
        public void Load()
        {
            Load(5);
        }

        /// <summary>
        /// Retries by calling itself recursively with one fewer retry. Starting from 5, a load that
        /// keeps failing runs six attempts (5, 4, 3, 2, 1, 0) before the error is logged and Loaded
        /// is raised with the exception.
        /// </summary>
        private void Load(int pRetries = 5)
        {
            // Each recursive attempt creates its own stopwatch, so the elapsed time reported by
            // Loaded covers only the last attempt.
            var stopWatch = new System.Diagnostics.Stopwatch();
            try
            {
                IWorkspaceUnitOfWork uow = GetCorrectUnitOfWork(workspaceName);
                // A using statement on null is skipped, so this form disposes a per-call unit of
                // work but leaves the shared continuous connection open. The same pattern appears
                // in every database method below.
                using (continuousDatabaseConnection == null ? uow : null)
                {
                    IsLoaded = false;
                    stopWatch.Start();
                    List<Node> nodes = uow.Nodes.GetAll().ToList();
                    // Every node row in the workspace is read into memory, then written into the
                    // cache. Each cache change in this class is followed by nodeCache.SaveChanges,
                    // and new cache mutations should keep that pairing.
                    nodeCache.SetRange(nodes);
                    nodeCache.SaveChanges();

                    stopWatch.Stop();
                    IsLoaded = true;
                    Loaded?.Invoke(this, new LoadedEventArgs(stopWatch.Elapsed, null));
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the query or from a Loaded handler, counts as a
                // failed attempt.
                if (pRetries > 0)
                {
                    log?.Debug($"Loading CachedArchive failed. Retries left: {pRetries-1}", ex);
                    Load(pRetries-1);
                }
                else
                {
                    log?.Error("Error loading CachedArchive. Retries failed", ex);
                    Loaded?.Invoke(this, new LoadedEventArgs(stopWatch.Elapsed, ex));
                }
            }
        }

        /// <summary>
        /// Runs the synchronous Load on a thread-pool thread. Failures do not fault the task,
        /// because Load catches them and reports them through Loaded.
        /// </summary>
        public async Task LoadAsync()
        {
            await Task.Run(() => Load());
        }
        #endregion


        /// <summary>
        /// Any later operation uses this unit of work until it is closed. Calling this while a
        /// connection is already open replaces the field with a new unit of work. It returns true
        /// unless GetUnitOfWork throws.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (unitOfWorkLockObject)
            {
                continuousDatabaseConnection = GetUnitOfWork(workspaceName);
                return true;
            }
        }

        /// <summary>
        /// Disposes and clears the shared connection, so later operations go back to using a unit
        /// of work per call. Calling it with no connection open is a no-op that still returns true.
        /// </summary>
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

        #region From IArchive

        #region File

        /// <summary>
        /// Inserts the node into the database, then caches it only if Complete reports exactly one
        /// written row. Only an exception makes it return false; it returns true even when the
        /// count differs and the cache was not updated.
        /// </summary>
        public bool AddFile(IFileNode fileNnode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    Node node = new Node(fileNnode, workspaceName);
                    unitOfWork.Nodes.Add(node);
                    if (unitOfWork.Complete() == 1)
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
        /// The input is enumerated once into a list. If Complete reports any written rows, all of
        /// the built nodes go into the cache.
        /// </summary>
        public bool AddFiles(IEnumerable<IFileNode> fileNodes)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    List<Node> nodes = new List<Node>();
                    foreach (IFileNode node in fileNodes)
                    {
                        nodes.Add(new Node(node, workspaceName));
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
                log.Debug("Adding files failed", e);
                return false;
            }
        }

        /// <summary>
        /// Looks for the existing node in the cache first, then in the database. If neither has it,
        /// the update turns into an insert through AddFile.
        /// </summary>
        public bool UpdateFile(IPath path, IFileNode fileNnode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    // Set to true only when the node came from this unit of work's own query. Such
                    // a node needs no separate tracking step, while a cache-sourced node is
                    // attached below before Update.
                    bool tracked = false;
                    if (!nodeCache.TryGet(path.Key, out Node node))
                    {
                        node = unitOfWork.Nodes.GetFirstByPathKey(path.Key, workspaceName);
                        if (node != null) tracked = true;
                    }

                    if (node == null)
                    {
                        // AddFile gets its own unit of work, separate from this one, unless the
                        // continuous connection is open. The AddFile result becomes this method's
                        // result.
                        return AddFile(fileNnode);
                    }

                    // The node is changed in place before the database write. The cache entry is
                    // refreshed with nodeCache.Update only after a one-row commit.
                    node.Update(fileNnode);

                    if (!tracked && !unitOfWork.Nodes.IsTracked(node))
                        unitOfWork.Nodes.TryTracking(node);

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
                log.Debug("Updating file failed", e);
                return false;
            }
        }

        /// <summary>
        /// Splits the input into cached nodes, which are updated in a single batch, and uncached
        /// ones, which are inserted as new nodes through AddFiles. Uncached nodes are not looked up
        /// in the database.
        /// </summary>
        public bool UpdateFiles(IEnumerable<KeyValuePair<IPath, IFileNode>> filesToUpdate)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    List<IFileNode> filesNotCached = new List<IFileNode>();
                    List<Node> cachedFiles = new List<Node>();
                    foreach (KeyValuePair<IPath, IFileNode> pair in filesToUpdate)
                    {
                        if (nodeCache.TryGet(pair.Key.Key, out Node node))
                        {
                            node.Update(pair.Value);
                            cachedFiles.Add(node);
                        }
                        else
                        {
                            filesNotCached.Add(pair.Value);
                        }
                    }
                    // Nodes from the cache are not known to this unit of work, so each one is
                    // attached before UpdateRange.
                    foreach (Node node in cachedFiles)
                    {
                        if (!unitOfWork.Nodes.IsTracked(node)) unitOfWork.Nodes.TryTracking(node);
                    }

                    // AddFiles runs and commits through its own unit of work (or the shared
                    // connection) before this batch's Complete, and its boolean result is not used
                    // here.
                    AddFiles(filesNotCached);
                    unitOfWork.Nodes.UpdateRange(cachedFiles);

                    // Any positive row count refreshes all cached nodes in the cache.
                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.UpdateRange(cachedFiles);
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
        /// The node is found the same way UpdateFile finds it. The rename changes Path and PathKey
        /// on the node, but leaves Parent and ParentKey as they are.
        /// </summary>
        public bool RenameFile(IPath oldPath, IPath newPath)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    bool tracked = false;
                    if (!nodeCache.TryGet(oldPath.Key, out Node node))
                    {
                        node = unitOfWork.Nodes.GetFirstByPathKey(oldPath.Key, workspaceName);
                        if (node != null) tracked = true;
                    }

                    // This exception is thrown inside the try, so the catch below logs it and the
                    // method returns false instead of throwing.
                    if (node == null)
                    {
                        throw new ArchiveNodeNotFoundExceptions("Couldn't find the node " + oldPath.Relative + " in the cache or in the database " + workspaceName);
                    }

                    // Path and PathKey change together, and the entry moves from the old key to
                    // the new one.
                    node.Path = newPath.Relative;
                    node.PathKey = newPath.Key;

                    if (!tracked && !unitOfWork.Nodes.IsTracked(node))
                        unitOfWork.Nodes.TryTracking(node);

                    unitOfWork.Nodes.Update(node);

                    if (unitOfWork.Complete() == 1)
                    {
                        // The entry is removed under the old key before it is set again, so a
                        // lookup by oldPath.Key no longer finds the node and a lookup by
                        // newPath.Key does.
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
        /// Deletes by path key and removes the cache entry even when no database row matched, since
        /// the Complete result is not checked.
        /// </summary>
        public bool RemoveFile(IPath path)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    unitOfWork.Nodes.DeleteByPathKey(path.Key, workspaceName);
                    unitOfWork.Complete();
                    nodeCache.Remove(path.Key, out Node n, false);
                    nodeCache.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                // On failure, the method checks where the node still exists. Absent from both
                // database and cache counts as success. Present in only one throws
                // ArchiveCacheAndDatabaseNotInSyncException out of the method. Present in both
                // returns false.
                bool inCache = false;
                bool inDb = false;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    if (unitOfWork.Nodes.GetFirstByPathKey(path.Key, workspaceName) != null)
                        inDb = true;
                }

                if (nodeCache.TryGet(path.Key, out Node node))
                    inCache = true;

                if (!inCache && !inDb) return true;

                if (inCache != inDb)
                {
                    var cPlace = inCache ? "was found in the cache but not in the database" : "was found in the database but not in the cache";
                    throw new ArchiveCacheAndDatabaseNotInSyncException("Node with path:" + path.Relative + " " + cPlace);
                }

                log.Debug("Remove file failed", e);
                return false;
            }

        }

        /// <summary>
        /// pPaths is enumerated twice (once for the deletes and once for the cache keys), so it
        /// must give the same sequence on each pass. All deletes are committed together in one
        /// Complete.
        /// </summary>
        public bool RemoveFiles(IEnumerable<IPath> pPaths)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    foreach (IPath path in pPaths)
                    {
                        unitOfWork.Nodes.DeleteByPathKey(path.Key, workspaceName);
                    }
                    unitOfWork.Complete();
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

        public IFileNode GetFileByHashAndSize(IFileNode fileNode)
        {
            // A null, empty or whitespace hash returns null without a lookup, because the combined
            // key would then be little more than the size.
            if (string.IsNullOrWhiteSpace(fileNode.Hash))
            {
                return null;
            }
            // Searches the hash-and-size keystore with a key built the same way as in SetupCache.
            if (nodeCache.TryGet(fileNode.Hash.ToString() + fileNode.Size.ToString(), HASH_AND_SIZE_KEYSTORE_NAME, out Node node))
            {
                // A directory matching the key gives null rather than an exception.
                if (node.GetNodeType() == NodeType.File)
                    return new ArchiveFileNode(new ArchiveRootNode(this.root.Path), node);
            }

            return null;
        }

        #endregion



        #region Directory

        /// <summary>
        /// Works like AddFile: the node is cached only when exactly one row was written.
        /// </summary>
        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    Node node = new Node(directoryNode, workspaceName);
                    unitOfWork.Nodes.Add(node);
                    if (unitOfWork.Complete() == 1)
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
        /// Works like AddFiles: any positive row count caches every built node.
        /// </summary>
        public bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    List<Node> nodes = new List<Node>();
                    foreach (IDirectoryNode node in directoryNodes)
                    {
                        nodes.Add(new Node(node, workspaceName));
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
        /// Works like UpdateFile: cache first, then database, and falls back to AddDirectory when
        /// neither has the node.
        /// </summary>
        public bool UpdateDirectory(IPath path, IDirectoryNode directoryNode)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    bool tracked = false;
                    if (!nodeCache.TryGet(path.Key, out Node node))
                    {
                        node = unitOfWork.Nodes.GetFirstByPathKey(path.Key, workspaceName);
                        if (node != null) tracked = true;
                    }

                    if (node == null)
                    {
                        return AddDirectory(directoryNode);
                    }

                    node.Update(directoryNode);

                    if (!tracked && !unitOfWork.Nodes.IsTracked(node))
                        unitOfWork.Nodes.TryTracking(node);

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
        /// Works like UpdateFiles: cached directories are updated in one batch, and uncached ones
        /// are inserted through AddDirectories with its own commit.
        /// </summary>
        public bool UpdateDirectories(IEnumerable<KeyValuePair<IPath, IDirectoryNode>> directoriesToUpdate)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    List<IDirectoryNode> dirsNotCached = new List<IDirectoryNode>();
                    List<Node> cachedDirs = new List<Node>();
                    foreach (KeyValuePair<IPath, IDirectoryNode> pair in directoriesToUpdate)
                    {
                        if (nodeCache.TryGet(pair.Key.Key, out Node node))
                        {
                            node.Update(pair.Value);
                            cachedDirs.Add(node);
                        }
                        else
                        {
                            dirsNotCached.Add(pair.Value);
                        }
                    }
                    foreach (Node node in cachedDirs)
                    {
                        if (!unitOfWork.Nodes.IsTracked(node)) unitOfWork.Nodes.TryTracking(node);
                    }

                    AddDirectories(dirsNotCached);
                    unitOfWork.Nodes.UpdateRange(cachedDirs);

                    if (unitOfWork.Complete() > 0)
                    {
                        nodeCache.UpdateRange(cachedDirs);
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

        public bool RenameDirectory(IPath oldPath, IPath newPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the directory and its whole subtree from the database. The cache has no tree
        /// delete, so descendants are removed from the cache by key prefix.
        /// </summary>
        public bool RemoveDirectory(IPath path)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    unitOfWork.Nodes.DeleteTreeByPathKey(path.Key, workspaceName);
                    unitOfWork.Complete();
                    nodeCache.Remove(path.Key, out Node n, false);
                    // Keys are collected first and then removed in one call, so the Keys sequence
                    // is not changed while it is being enumerated.
                    var deleteCache = new List<string>();
                    foreach (string cacheKey in nodeCache.Keys)
                    {
                        // The path key loses any trailing slash or backslash and gains the
                        // platform separator. On Windows, "docs\" becomes "docs\", which matches
                        // "docs\a.txt" but not "docs2\b.txt". Cache keys must use the platform
                        // separator for descendants to be found.
                        if (cacheKey.StartsWith((path.Key.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar), StringComparison.Ordinal))
                            deleteCache.Add(cacheKey);
                    }

                    var remove = nodeCache.RemoveRange(deleteCache).ToList();
                    nodeCache.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                // The consistency check looks only at the directory's own key, not at its
                // descendants. It follows the same outcomes as RemoveFile.
                bool inCache = false;
                bool inDb = false;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    if (unitOfWork.Nodes.GetFirstByPathKey(path.Key, workspaceName) != null)
                        inDb = true;
                }

                if (nodeCache.TryGet(path.Key, out Node node))
                    inCache = true;

                if (!inCache && !inDb) return true;

                if (inCache != inDb)
                {
                    var cPlace = inCache ? "was found in the cache but not in the database" : "was found in the database but not in the cache";
                    throw new ArchiveCacheAndDatabaseNotInSyncException("Node with path:" + path.Relative + " " + cPlace);
                }

                log.Debug("Remove directory failed", e);
                return false;
            }

        }

        /// <summary>
        /// Each path is committed and its cache entries removed before the next path runs. A
        /// failure partway leaves earlier directories removed and returns false, without the
        /// consistency check that RemoveDirectory does.
        /// </summary>
        public bool RemoveDirectories(IEnumerable<IPath> pPaths)
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    foreach (IPath path in pPaths)
                    {
                        unitOfWork.Nodes.DeleteTreeByPathKey(path.Key, workspaceName);
                        unitOfWork.Complete();
                        nodeCache.Remove(path.Key, out Node n, false);
                        var deleteCache = new List<string>();
                        foreach (string cacheKey in nodeCache.Keys)
                        {
                            if (cacheKey.StartsWith((path.Key.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar), StringComparison.Ordinal))
                                deleteCache.Add(cacheKey);
                        }

                        var remove = nodeCache.RemoveRange(deleteCache).ToList();
                        nodeCache.SaveChanges();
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

        #endregion



        #region Both

        /// <summary>
        /// Any type other than File goes down the directory path. The as-cast yields null if the
        /// node does not implement the matching interface.
        /// </summary>
        public bool AddNode(INodeInfo node)
        {
            if (node.Type == NodeType.File)
            {
                IFileNode fileNode = (node as IFileNode);
                return AddFile(fileNode);
            }
            else
            {
                IDirectoryNode directoryNode = (node as IDirectoryNode);
                return AddDirectory(directoryNode);
            }
        }

        /// <summary>
        /// Nodes are split by the interface they implement, not by Type. A node implementing both
        /// interfaces is added twice.
        /// </summary>
        public bool AddNodes(IEnumerable<INodeInfo> nodes)
        {
            IEnumerable<IFileNode> fileNodes = nodes.Where(n => n is IFileNode).Select(n => n as IFileNode);
            IEnumerable<IDirectoryNode> directorNodes = nodes.Where(n => n is IDirectoryNode).Select(n => n as IDirectoryNode);
            var fileResult = AddFiles(fileNodes);
            var directorResult = AddDirectories(directorNodes);
            // The non-short-circuit & makes sure the directory batch runs even when the file batch
            // failed.
            return fileResult
                & directorResult;
        }

        /// <summary>
        /// Uses the node's own Path as the key for finding the existing entry.
        /// </summary>
        public bool UpdateNode(INodeInfo node)
        {
            return UpdateNode(node.Path, node);
        }

        /// <summary>
        /// ToDictionary throws ArgumentException when two nodes share a Path, before any update
        /// runs.
        /// </summary>
        public bool UpdateNodes(IEnumerable<INodeInfo> nodes)
        {
            var nodeDictionary = nodes.ToDictionary(n => n.Path, n => n);
            return UpdateNodes(nodeDictionary);
        }

        public bool UpdateNode(IPath path, INodeInfo node)
        {
            if (node.Type == NodeType.File)
            {
                IFileNode fileNode = (node as IFileNode);
                return UpdateFile(path, fileNode);
            }
            else
            {
                IDirectoryNode directoryNode = node as IDirectoryNode;
                return UpdateDirectory(path, directoryNode);
            }
        }

        /// <summary>
        /// Splits by runtime interface into two dictionaries (again throwing on duplicate keys) and
        /// runs both batches, combining the results with a non-short-circuit &amp;.
        /// </summary>
        public bool UpdateNodes(IEnumerable<KeyValuePair<IPath, INodeInfo>> nodes)
        {
            IDictionary<IPath, IFileNode> nodeFilesDic = nodes.Where(kv => kv.Value is IFileNode).ToDictionary(kv => kv.Key, kv => kv.Value as IFileNode);
            IDictionary<IPath, IDirectoryNode> nodeDirsDic = nodes.Where(kv => kv.Value is IDirectoryNode).ToDictionary(kv => kv.Key, kv => kv.Value as IDirectoryNode);
            var fileResult = UpdateFiles(nodeFilesDic);
            var directorResult = UpdateDirectories(nodeDirsDic);
            return fileResult
                & directorResult;
        }

        /// <summary>
        /// Like AddNode, any type other than File is removed as a directory, including its subtree.
        /// </summary>
        public bool RemoveNode(INodeInfo node)
        {
            if (node.Type == NodeType.File)
            {
                return RemoveFile(node.Path);
            }
            else
            {
                return RemoveDirectory(node.Path);
            }
        }

        /// <summary>
        /// Both removals run whatever the first result is. nodes is enumerated twice, once for each
        /// filter.
        /// </summary>
        public bool RemoveNodes(IEnumerable<INodeInfo> nodes)
        {
            IEnumerable<IPath> fileNodes = nodes.Where(n => n is IFileNode).Select(n => n.Path);
            IEnumerable<IPath> directorNodes = nodes.Where(n => n is IDirectoryNode).Select(n => n.Path);
            var fileResult = RemoveFiles(fileNodes);
            var directorResult = RemoveDirectories(directorNodes);
            return fileResult
                & directorResult;
        }

        /// <summary>
        /// Reads only the cache, never the database, so this returns false for nodes that exist
        /// only in the database. Each result wraps the cached Node with a new ArchiveRootNode built
        /// from the archive's root path.
        /// </summary>
        public bool TryGetNode(IPath path, out INodeInfo node)
        {
            node = null;

            if (!nodeCache.TryGet(path.Key, out Node dbNode))
            {
                return false;
            }

            if (dbNode == null)
                return false;

            if (dbNode.GetNodeType() == NodeType.Directory)
            {
                node = new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            else if (dbNode.GetNodeType() == NodeType.File)
            {
                node = new ArchiveFileNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same cache lookup by path.Key and the same type dispatch as TryGetNode.
        /// </summary>
        public bool TryGetNodeWithCasing(IPath path, out INodeInfo node)
        {
            node = null;

            if (!nodeCache.TryGet(path.Key, out Node dbNode))
            {
                return false;
            }

            if (dbNode == null)
                return false;

            if (dbNode.GetNodeType() == NodeType.Directory)
            {
                node = new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            else if (dbNode.GetNodeType() == NodeType.File)
            {
                node = new ArchiveFileNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            return false;
        }

        #endregion



        #region File

        /// <summary>
        /// Unlike TryGetNode, a directory at this path throws ArchiveWrongNodeTypeException instead
        /// of returning false.
        /// </summary>
        public bool TryGetFileNode(IPath path, out IFileNode fileNode)
        {
            fileNode = null;

            if (!nodeCache.TryGet(path.Key, out Node dbNode))
            {
                return false;
            }

            if (dbNode == null)
                return false;

            if (dbNode.GetNodeType() == NodeType.Directory) throw new ArchiveWrongNodeTypeException("Node [" + dbNode.ToString() + $"] is a Directory but expected a File");

            if (dbNode.GetNodeType() == NodeType.File)
            {
                fileNode = new ArchiveFileNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup and outcomes as TryGetFileNode, including the exception for a directory.
        /// </summary>
        public bool TryGetFileNodeWithCasing(IPath path, out IFileNode fileNode)
        {
            fileNode = null;

            if (!nodeCache.TryGet(path.Key, out Node dbNode))
            {
                return false;
            }

            if (dbNode == null)
                return false;

            if (dbNode.GetNodeType() == NodeType.Directory) throw new ArchiveWrongNodeTypeException("Node [" + dbNode.ToString() + $"] is a Directory but expected a File");

            if (dbNode.GetNodeType() == NodeType.File)
            {
                fileNode = new ArchiveFileNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            return false;
        }

        #endregion



        #region Directory

        /// <summary>
        /// A file at this path throws ArchiveWrongNodeTypeException. A missing entry, or a type
        /// that is neither file nor directory, returns false.
        /// </summary>
        public bool TryGetDirectoryNode(IPath path, out IDirectoryNode directoryNode)
        {
            directoryNode = null;

            if (!nodeCache.TryGet(path.Key, out Node node))
            {
                return false;
            }

            if (node == null)
                return false;

            if (node.GetNodeType() == NodeType.Directory)
            {
                directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), node);
                return true;
            }
            else if (node.GetNodeType() == NodeType.File)
            {
                throw new ArchiveWrongNodeTypeException("Node " + node.ToString() + " is a file but should be an directory");
            }
            return false;
        }

        /// <summary>
        /// Same lookup and outcomes as TryGetDirectoryNode.
        /// </summary>
        public bool TryGetDirectoryNodeWithCasing(IPath path, out IDirectoryNode directoryNode)
        {
            directoryNode = null;

            if (!nodeCache.TryGet(path.Key, out Node dbNode))
            {
                return false;
            }

            if (dbNode == null)
                return false;

            if (dbNode.GetNodeType() == NodeType.Directory)
            {
                directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), dbNode);
                return true;
            }
            else if (dbNode.GetNodeType() == NodeType.File)
            {
                throw new ArchiveWrongNodeTypeException("Node " + dbNode.ToString() + " is a file but should be an directory");
            }
            return false;
        }

        /// <summary>
        /// An iterator, so nothing runs until enumeration starts. Only direct children come back,
        /// found by nodes whose ParentKey equals this path's key.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoryChildren(IPath path)
        {
            // The matching nodes are copied into a list once enumeration starts, so cache changes
            // during the loop do not affect this pass.
            List<Node> nodes = nodeCache.GetAllFromKey(path.Key, PARENT_KEY_KEYSTORE_NAME).ToList();
            foreach (Node node in nodes)
            {
                // Each child is validated before it is wrapped. An exception from Validate ends
                // the enumeration there.
                node.Validate();
                if (node.GetNodeType() == NodeType.File)
                {
                    yield return new ArchiveFileNode(new ArchiveRootNode(this.root.Path), node);
                }
                else if (node.GetNodeType() == NodeType.Directory)
                {
                    yield return new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), node);
                }
            }
        }

        /// <summary>
        /// Concatenates the direct children of each path in list order, lazily and without
        /// recursing into grandchildren.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> paths)
        {
            foreach (var path in paths)
            {
                foreach (var child in GetDirectoryChildren(path))
                {
                    yield return child;
                }
            }
        }

        public IEnumerable<INodeInfo> GetDirectoryChildrenWithPermission(IPath path, List<Acl> pAcls)
        {
            throw new NotImplementedException("If we want to implement this we need to get the acls whitout resolving the global unity ");
        }

        public IEnumerable<INodeInfo> GetDirectoriesChildrenWithPermission(List<IPath> paths, List<Acl> pAcls)
        {
            foreach (var path in paths)
            {
                foreach (var child in GetDirectoryChildrenWithPermission(path, pAcls))
                {
                    yield return child;
                }
            }
        }

        #endregion



        #region General

        /// <summary>
        /// The database is truncated and committed first. The cache is cleared after the using
        /// block, so the cache is not touched if the database step throws.
        /// </summary>
        public bool Clear()
        {
            try
            {
                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    unitOfWork.Nodes.Truncate();
                    unitOfWork.Complete();
                }

                nodeCache.Clear();
                nodeCache.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                // After a failure, the method checks whether each store is empty. Both empty
                // returns true. Exactly one empty throws
                // ArchiveCacheAndDatabaseNotInSyncException. Both still non-empty returns false
                // without logging.
                bool dbEmpty = true;
                bool cacheEmpty = true;

                IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    // The predicate n => true counts every node row the repository sees.
                    if (unitOfWork.Nodes.Count(n => true) > 0)
                        dbEmpty = false;
                }

                if (nodeCache.Objects.Count() > 0)
                    cacheEmpty = false;

                if (dbEmpty && cacheEmpty) return true;

                if (dbEmpty != cacheEmpty)
                {
                    var cPlace = !dbEmpty ? "the database is not empty" : "the cache is not empty";
                    throw new ArchiveCacheAndDatabaseNotInSyncException("Clear archive failed: " + cPlace);
                }

                return false;
            }

        }

        /// <summary>
        /// Reads the database rather than the cache, path by path, so one failing path does not
        /// stop the others. Each path records at most one error, the first one seen.
        /// </summary>
        public void GetNodes(List<IPath> paths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<INodeInfo>();
            errorsOnNodePaths = new Dictionary<IPath, ResponseCode>();

            IWorkspaceUnitOfWork unitOfWork = GetCorrectUnitOfWork(workspaceName);

            using (continuousDatabaseConnection == null ? unitOfWork : null)
            {
                foreach (IPath path in paths)
                {
                    try
                    {
                        // Every row matching the path key is returned, so one path can add several
                        // nodes to foundNodes. A path repeated in the input adds its nodes again.
                        var nodes = unitOfWork.Nodes.GetByPathKey(path.Key, workspaceName).ToList();
                        if (nodes.Count == 0)
                        {
                            if (!errorsOnNodePaths.ContainsKey(path))
                                errorsOnNodePaths.Add(path, ResponseCode.NodeNotFound);
                            continue;
                        }

                        foreach (var node in nodes)
                        {
                            if (node == null) continue;
                            if (node.GetNodeType() == NodeType.Directory)
                            {
                                foundNodes.Add(new ArchiveDirectoryNode(new ArchiveRootNode(this.root.Path), node));
                            }
                            else if (node.GetNodeType() == NodeType.File)
                            {
                                foundNodes.Add(new ArchiveFileNode(new ArchiveRootNode(this.root.Path), node));
                            }
                        }
                    }
                    catch (global::Messaging.SyncException se)
                    {
                        // A SyncException keeps its own response code. Any other exception is
                        // recorded as Failure, and an empty result as NodeNotFound.
                        if (!errorsOnNodePaths.ContainsKey(path))
                            errorsOnNodePaths.Add(path, se.Code);
                    }
                    catch (Exception)
                    {
                        if (!errorsOnNodePaths.ContainsKey(path))
                            errorsOnNodePaths.Add(path, ResponseCode.Failure);
                    }
                }
            }

        }

        /// <summary>
        /// Builds events depth-first for the whole subtree from the cache. Each directory's event
        /// is followed at once by its descendants' events. With a child directory b holding c.txt
        /// and a file d.txt, the order is b, c.txt, d.txt when the cache lists b before d.txt.
        /// Every child event copies the parent event's type and flags and is marked Resolved.
        /// </summary>
        public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
        {
            List<INodeEvent> nodeEvents = new List<INodeEvent>();
            foreach (var child in this.GetDirectoryChildren(nodeEvent.Node.Path))
            {
                if (child.Type == NodeType.Directory)
                {
                    INodeEvent childNodeEvent = new NodeEvent(child, nodeEvent.EventType, SyncPathType.Resolved, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    nodeEvents.Add(childNodeEvent);
                    nodeEvents.AddRange(GetChildNodeEvents(childNodeEvent));
                }
                if (child.Type == NodeType.File)
                {
                    INodeEvent childNodeEvent = new NodeEvent(child, nodeEvent.EventType, SyncPathType.Resolved, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    nodeEvents.Add(childNodeEvent);
                }
            }
            return nodeEvents;
        }

        /// <summary>
        /// Finds the nearest cached directory above the path. For "a/b/c.txt" with "a" cached but
        /// "a/b" not, it checks "a/b", then "a", and returns "a". The root, whose Relative is
        /// empty, is never checked.
        /// </summary>
        public bool TryGetDeepestParentForPath(IPath pPath, out IDirectoryNode parentNode)
        {
            parentNode = null;
            if (pPath.Parent == null || pPath.Parent.Relative == "") return false;

            // The parent chain must reach a path whose Relative is empty. A file found at an
            // ancestor path makes TryGetDirectoryNode throw out of this method.
            for (IPath parent = pPath.Parent; parent.Relative != ""; parent = parent.Parent)
            {
                if (TryGetDirectoryNode(parent, out IDirectoryNode node))
                {
                    parentNode = node;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the cache but not the continuous connection, which is closed only through
        /// CloseContinuousDatabaseConnection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing once disposed is set. The cache is released only on the
        /// explicit path, not during finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                nodeCache?.Dispose();
                nodeCache = null;
            }

            disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~CachedArchive()
        {
            // Passing false skips the managed cleanup and only marks the instance disposed.
            Dispose(false);
        }

        #endregion

        #endregion

    }
}
