/*
 * Routes every archive call to one of two backends: the in-memory cached archive once it is loaded
 * or loading, otherwise the database-backed archive. Load fills the cache while holding
 * cacheLoadLock. Each add, update, rename, remove and Clear call holds the same lock while it
 * picks a backend and writes, so those writes and the load never interleave. Read calls take the
 * lock only when a load is in progress, which makes them wait for it and then read the cache. The
 * cached archive's Loaded event is re-raised with the hybrid as sender, and Dispose unhooks that
 * handler before disposing both backends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DB.Data;
using DB.Data.Connection;
using Sync.Archive;
using IO.Path;
using DB;
using IO;
using System.Collections.Concurrent;
using DaldeNor;
using Sync.Node;

namespace SyncLib.Archive
{
    /// <summary>
    /// Works by delegation only: it keeps no nodes of its own, and every result comes from
    /// whichever backend the call is routed to.
    /// </summary>
    public class ClientHybridArchive : ICachedArchive, IClientHybridArchive
    {
        /// <summary>
        /// Database-backed backend; it serves a call only when the cache is neither loaded nor
        /// being loaded.
        /// </summary>
        private IClientArchive clientArchive;
        /// <summary>
        /// Cached backend. Besides serving calls once available, it is the source of IsLoaded,
        /// LoadingState and the Loaded event, and its Load is the work that Load below drives.
        /// </summary>
        private IClientCachedArchive clientCachedArchive;

        /// <summary>
        /// Delegates to the cache without taking any lock, so it reflects the cache's own state at
        /// the moment of the call.
        /// </summary>
        public bool IsLoaded => clientCachedArchive.IsLoaded;

        public IEnumerable<LoadStateResult> LoadingState => clientCachedArchive.LoadingState;

        // need to be placed here so multiple hybrid archives could exist
        private readonly object cacheLoadLock = new object();

        /// <summary>
        /// Raised whenever the cached archive raises its Loaded event, with this hybrid as sender;
        /// the forwarding handler is attached in both constructors.
        /// </summary>
        public event EventHandler<LoadedEventArgs> Loaded;
        /// <summary>
        /// Set true only inside Load while cacheLoadLock is held, and cleared in its finally block;
        /// it lets CacheAvailable tell a load in progress from no load at all.
        /// </summary>
        private bool IsLoading = false;

        public ClientHybridArchive(IClientArchive pRegularArchive, IClientCachedArchive pCachedArchive)
        {
            clientArchive = pRegularArchive;
            clientCachedArchive = pCachedArchive;
            // Subscribed here so Loaded reaches this object's subscribers; Dispose removes the
            // same handler.
            clientCachedArchive.Loaded += ClientCachedArchive_Loaded;
        }

        public ClientHybridArchive(IRootNode pRootPath, string pWorkspaceName, ISqlLiteInfo pDBInfo)
        {
            clientArchive = new ClientArchive(pRootPath, pWorkspaceName, pDBInfo);
            // Both backends are built from the same root node, workspace name and database info.
            clientCachedArchive = new ClientCachedArchive(pRootPath, pWorkspaceName, pDBInfo, 300000); //5 min default
            clientCachedArchive.Loaded += ClientCachedArchive_Loaded;
        }

        /// <summary>
        /// Decides the route for one call. It returns true if the cache is loaded. If a load is
        /// running, it blocks on cacheLoadLock until Load releases it and then returns true.
        /// Otherwise it returns false. Example: thread A is inside Load and thread B calls Count; B
        /// sees IsLoading, waits on the lock, and once A finishes it reads from the cache instead
        /// of the database.
        /// </summary>
        private bool CacheAvailable()
        {
            if (IsLoaded)
            {
                return true;
            }

            if (IsLoading)
            {
                // The empty lock body is only a way to wait for a running Load to release the
                // lock. Monitor locks are re-entrant, so this does not deadlock when a mutator
                // already holds cacheLoadLock on the same thread.
                lock (cacheLoadLock)
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs at most one load at a time; a second caller blocks on the lock and then sees
        /// IsLoaded and does nothing. If the inner Load throws, IsLoading is still cleared, so later
        /// CacheAvailable calls fall back to the database.
        /// </summary>
        public void Load()
        {
            lock (cacheLoadLock)
            {
                if (!IsLoaded)
                {
                    // Set before the inner load starts so that concurrent reads route toward the
                    // cache and wait, instead of reading the database mid-load.
                    IsLoading = true;
                    try
                    {
                        clientCachedArchive.Load();
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }
        }

        public async Task LoadAsync()
        {
            // Runs the synchronous Load on a thread-pool thread. Awaiting the returned task
            // rethrows any exception from the inner load, and the lock still serialises this load
            // with other Load calls and the mutators.
            await Task.Run(() => Load());
        }

        private void ClientCachedArchive_Loaded(object sender, LoadedEventArgs e)
        {
            // Forwards the inner event args unchanged; only the sender is replaced.
            Loaded?.Invoke(this, e);
        }

        /// <summary>
        /// Like the other read methods, it does not hold cacheLoadLock around the backend call, so
        /// a read can run at the same time as a mutator on the same backend.
        /// </summary>
        public long Count()
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.Count();
            }
            else
            {
                return clientArchive.Count();
            }
        }

        /// <summary>
        /// Like the other mutators below, writes only to the backend chosen for this call; nothing
        /// here copies the change to the other backend. The choice and the write are both made under
        /// cacheLoadLock, so a Load cannot start between them and fill the cache without the change.
        /// </summary>
        public bool AddFile(IFileNode fileNode)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddFile(fileNode);
                }
                else
                {
                    return clientArchive.AddFile(fileNode);
                }
            }
        }

        /// <summary>
        /// The path and the node are passed through unchanged; which entry is updated, and what a
        /// false result means, are decided by the chosen backend.
        /// </summary>
        public bool UpdateFile(IPath pPath, IFileNode fileNode)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateFile(pPath, fileNode);
                }
                else
                {
                    return clientArchive.UpdateFile(pPath, fileNode);
                }
            }
        }

        /// <summary>
        /// The backend is chosen once for both paths, so the old and the new path are never split
        /// across the two backends.
        /// </summary>
        public bool RenameFile(IPath pOldPath, IPath pNewPath)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RenameFile(pOldPath, pNewPath);
                }
                else
                {
                    return clientArchive.RenameFile(pOldPath, pNewPath);
                }
            }
        }

        public bool RemoveFile(IPath pPath)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveFile(pPath);
                }
                else
                {
                    return clientArchive.RemoveFile(pPath);
                }
            }
        }

        /// <summary>
        /// Batch calls hand the whole sequence to one backend and return its single bool; no
        /// per-item result comes back from here.
        /// </summary>
        public bool AddFiles(IEnumerable<IFileNode> fileNodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddFiles(fileNodes);
                }
                else
                {
                    return clientArchive.AddFiles(fileNodes);
                }
            }
        }

        /// <summary>
        /// Each pair carries a path and a node, the same two arguments that UpdateFile takes.
        /// </summary>
        public bool UpdateFiles(IEnumerable<KeyValuePair<IPath, IFileNode>> filesToUpdate)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateFiles(filesToUpdate);
                }
                else
                {
                    return clientArchive.UpdateFiles(filesToUpdate);
                }
            }
        }

        public bool RemoveFiles(IEnumerable<IPath> pPaths)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveFiles(pPaths);
                }
                else
                {
                    return clientArchive.RemoveFiles(pPaths);
                }
            }
        }

        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddDirectory(directoryNode);
                }
                else
                {
                    return clientArchive.AddDirectory(directoryNode);
                }
            }
        }

        public bool UpdateDirectory(IPath pPath, IDirectoryNode directoryNode)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateDirectory(pPath, directoryNode);
                }
                else
                {
                    return clientArchive.UpdateDirectory(pPath, directoryNode);
                }
            }
        }

        public bool RenameDirectory(IPath pOldPath, IPath pNewPath)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RenameDirectory(pOldPath, pNewPath);
                }
                else
                {
                    return clientArchive.RenameDirectory(pOldPath, pNewPath);
                }
            }
        }

        public bool RemoveDirectory(IPath pPath)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveDirectory(pPath);
                }
                else
                {
                    return clientArchive.RemoveDirectory(pPath);
                }
            }
        }

        public bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddDirectories(directoryNodes);
                }
                else
                {
                    return clientArchive.AddDirectories(directoryNodes);
                }
            }
        }

        public bool UpdateDirectories(IEnumerable<KeyValuePair<IPath, IDirectoryNode>> directoriesToUpdate)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateDirectories(directoriesToUpdate);
                }
                else
                {
                    return clientArchive.UpdateDirectories(directoriesToUpdate);
                }
            }
        }

        public bool RemoveDirectories(IEnumerable<IPath> pPaths)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveDirectories(pPaths);
                }
                else
                {
                    return clientArchive.RemoveDirectories(pPaths);
                }
            }
        }

        /// <summary>
        /// Generic node counterparts of the file and directory methods, with the same locking and
        /// routing.
        /// </summary>
        public bool AddNode(INodeInfo node)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddNode(node);
                }
                else
                {
                    return clientArchive.AddNode(node);
                }
            }
        }

        public bool UpdateNode(INodeInfo node)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateNode(node);
                }
                else
                {
                    return clientArchive.UpdateNode(node);
                }
            }
        }

        public bool UpdateNode(IPath pPath, INodeInfo node)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateNode(pPath, node);
                }
                else
                {
                    return clientArchive.UpdateNode(pPath, node);
                }
            }
        }

        public bool RemoveNode(INodeInfo node)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveNode(node);
                }
                else
                {
                    return clientArchive.RemoveNode(node);
                }
            }
        }

        public bool AddNodes(IEnumerable<INodeInfo> nodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.AddNodes(nodes);
                }
                else
                {
                    return clientArchive.AddNodes(nodes);
                }
            }
        }

        public bool UpdateNodes(IEnumerable<INodeInfo> nodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateNodes(nodes);
                }
                else
                {
                    return clientArchive.UpdateNodes(nodes);
                }
            }
        }

        /// <summary>
        /// Overload that pairs a path with each node, unlike the overload above, which passes the
        /// nodes alone.
        /// </summary>
        public bool UpdateNodes(IEnumerable<KeyValuePair<IPath, INodeInfo>> nodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.UpdateNodes(nodes);
                }
                else
                {
                    return clientArchive.UpdateNodes(nodes);
                }
            }
        }

        public bool RemoveNodes(IEnumerable<INodeInfo> nodes)
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.RemoveNodes(nodes);
                }
                else
                {
                    return clientArchive.RemoveNodes(nodes);
                }
            }
        }

        /// <summary>
        /// The out value is whatever the chosen backend assigns; this method sets no default of its
        /// own.
        /// </summary>
        public bool TryGetNode(IPath pPath, out INodeInfo node)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetNode(pPath, out node);
            }
            else
            {
                return clientArchive.TryGetNode(pPath, out node);
            }
        }

        /// <summary>
        /// The WithCasing variants are routed the same way; any difference in how paths are matched
        /// lies in the backends.
        /// </summary>
        public bool TryGetNodeWithCasing(IPath pPath, out INodeInfo node)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetNodeWithCasing(pPath, out node);
            }
            else
            {
                return clientArchive.TryGetNodeWithCasing(pPath, out node);
            }
        }

        public bool TryGetFileNode(IPath pPath, out IFileNode fileNode)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetFileNode(pPath, out fileNode);
            }
            else
            {
                return clientArchive.TryGetFileNode(pPath, out fileNode);
            }
        }

        public bool TryGetFileNodeWithCasing(IPath pPath, out IFileNode fileNode)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetFileNodeWithCasing(pPath, out fileNode);
            }
            else
            {
                return clientArchive.TryGetFileNodeWithCasing(pPath, out fileNode);
            }
        }

        public bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetDirectoryNode(pPath, out directoryNode);
            }
            else
            {
                return clientArchive.TryGetDirectoryNode(pPath, out directoryNode);
            }
        }

        public bool TryGetDirectoryNodeWithCasing(IPath pPath, out IDirectoryNode directoryNode)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetDirectoryNodeWithCasing(pPath, out directoryNode);
            }
            else
            {
                return clientArchive.TryGetDirectoryNodeWithCasing(pPath, out directoryNode);
            }
        }

        public long GetDirectoryChildCount(IPath pPath)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.GetDirectoryChildCount(pPath);
            }
            else
            {
                return clientArchive.GetDirectoryChildCount(pPath);
            }
        }

        /// <summary>
        /// The backend's sequence is returned as is; the route is chosen when this method is
        /// called, not when the caller enumerates the result.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoryChildren(IPath pPath)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.GetDirectoryChildren(pPath);
            }
            else
            {
                return clientArchive.GetDirectoryChildren(pPath);
            }
        }

        /// <summary>
        /// The caller's list instance is passed straight to the chosen backend.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> pPaths)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.GetDirectoriesChildren(pPaths);
            }
            else
            {
                return clientArchive.GetDirectoriesChildren(pPaths);
            }
        }

        /// <summary>
        /// After a completed load this empties the cache, and the database archive is left as it
        /// was.
        /// </summary>
        public bool Clear()
        {
            lock (cacheLoadLock)
            {
                if (CacheAvailable())
                {
                    return clientCachedArchive.Clear();
                }
                else
                {
                    return clientArchive.Clear();
                }
            }
        }

        /// <summary>
        /// Not locked, and routed per call, so an Open and a later Close reach different backends
        /// if the cache becomes available between the two calls.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.OpenContinuousDatabaseConnection();
            }
            else
            {
                return clientArchive.OpenContinuousDatabaseConnection();
            }
        }

        public bool CloseContinuousDatabaseConnection()
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.CloseContinuousDatabaseConnection();
            }
            else
            {
                return clientArchive.CloseContinuousDatabaseConnection();
            }
        }

        /// <summary>
        /// Both out values come from the same backend in one call, so the found nodes and the
        /// per-path error codes come from one source.
        /// </summary>
        public void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, Messaging.Enum.ResponseCode> errorsOnNodePaths)
        {
            if (CacheAvailable())
            {
                clientCachedArchive.GetNodes(pPaths, out foundNodes, out errorsOnNodePaths);
            }
            else
            {
                clientArchive.GetNodes(pPaths, out foundNodes, out errorsOnNodePaths);
            }
        }

        public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.GetChildNodeEvents(nodeEvent);
            }
            else
            {
                return clientArchive.GetChildNodeEvents(nodeEvent);
            }
        }

        public bool TryGetDeepestParentForPath(IPath pPath, out IDirectoryNode parentNode)
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.TryGetDeepestParentForPath(pPath, out parentNode);
            }
            else
            {
                return clientArchive.TryGetDeepestParentForPath(pPath, out parentNode);
            }
        }

        /// <summary>
        /// Validates only the backend in use, not the two backends against each other.
        /// </summary>
        public bool Validate()
        {
            if (CacheAvailable())
            {
                return clientCachedArchive.Validate();
            }
            else
            {
                return clientArchive.Validate();
            }
        }

        /// <summary>
        /// Unhooking first means a Loaded event raised while the cache is being disposed is not
        /// forwarded. The cache is disposed before the database archive, and no lock is taken.
        /// </summary>
        public void Dispose()
        {
            clientCachedArchive.Loaded -= ClientCachedArchive_Loaded;
            clientCachedArchive.Dispose();
            clientArchive.Dispose();
        }
    }

    /// <summary>
    /// Contract for the database-backed backend: the general archive operations plus disposal,
    /// loading, and three queries on child events and directory children. The hybrid calls all
    /// three on whichever backend is active.
    /// </summary>
    public interface IClientArchive : IArchive, IDisposable, ILoadable
    {
        /// <summary>
        /// Given one node event, returns the events of its children as a list.
        /// </summary>
        List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent);

        IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> pPaths);

        IEnumerable<INodeInfo> GetDirectoryChildren(IPath pPath);
    }
}
