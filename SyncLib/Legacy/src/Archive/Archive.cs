/*
 * Stores and reads file and directory records for one workspace through a unit-of-work database
 * layer, converting between sync node objects and the Node model. Every public operation gets its
 * unit of work from GetCorrectUnitOfWork. If a continuous connection was opened with
 * OpenContinuousDatabaseConnection, that connection is reused and left open. Otherwise a fresh
 * unit of work comes from the subclass's GetUnitOfWork and is disposed when the call ends. Writes
 * build or update Node models and call Complete to commit, and a failed write is logged and
 * reported as false rather than thrown. Reads wrap each model in an ArchiveFileNode or
 * ArchiveDirectoryNode bound to the archive's root path, and the generic node methods dispatch to
 * the file or directory variants.
 */
using SyncLib.DB.UnitOfWork;
using System;
using System.Collections.Generic;
using System.IO;
using SyncLib.DB.Models;
using SyncLib.IO;
using Logging;
using System.Linq;
using SyncLib.DB;

namespace SyncLib.Archive
{
    /// <summary>
    /// Subclasses provide only the way to open a unit of work. Every query and write is scoped by
    /// the workspace name passed to the constructor.
    /// </summary>
    public abstract class Archive : IArchive, IDisposable
    {
        public bool Loaded => true;

        private readonly ILog log = LogManager.GetClassLogger(typeof(Archive));
                
        /// <summary>
        /// Root of the synced tree. Each node returned by the read methods gets a new
        /// ArchiveRootNode built from this root's Path.
        /// </summary>
        private readonly IO.IRootNode root;

        private static readonly string PATH_KEYSTORE_NAME = "Path";
        private static readonly string LOWER_PATH_KEYSTORE_NAME = "LowerPath";
        private static readonly string PARENT_KEYSTORE_NAME = "Parent";
        private static readonly string HASH_AND_SIZE_KEYSTORE_NAME = "HashAndSize";

        /// <summary>
        /// Guards reads and writes of continuousDatabaseConnection, so that open, close and lookup
        /// do not interleave on the field itself.
        /// </summary>
        private readonly object uowLock = new object();
        /// <summary>
        /// While this is non-null, every operation shares it and none disposes it. It is disposed
        /// and cleared only by CloseContinuousDatabaseConnection.
        /// </summary>
        private IWorkspaceUnitOfWork continuousDatabaseConnection;

        /// <summary>
        /// Passed to every repository call, so records from other workspaces in the same database
        /// are never read or changed here.
        /// </summary>
        private readonly string workspaceName = "";


        /// <summary>
        /// Must return a new, independent unit of work for the named workspace. Callers dispose it
        /// themselves unless it is being held as the continuous connection.
        /// </summary>
        protected abstract IWorkspaceUnitOfWork GetUnitOfWork(string pName);

        public Archive(IO.IRootNode rootPath, string workspaceName)
        {
            this.root = rootPath;
            this.workspaceName = workspaceName;
        }


        /// <summary>
        /// Returns the shared continuous connection when one is open. Otherwise it returns a new
        /// unit of work that the caller owns. The fallback call is made outside the lock, so
        /// opening a database connection does not block other threads.
        /// </summary>
        private IWorkspaceUnitOfWork GetCorrectUnitOfWork(string workspaceName)
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }
            return GetUnitOfWork(workspaceName);
        }

        /// <summary>
        /// Call this before a batch of operations so they all share one unit of work. Each later
        /// call then skips the per-call create and dispose. Always returns true.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork(workspaceName);
                return true;
            }
        }

        /// <summary>
        /// Disposes and clears the shared unit of work, so later calls go back to one unit of work
        /// per operation. If no connection is open, nothing happens. Always returns true.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }

        /// <summary>
        /// Looks up the first node with the path's key in this workspace. It returns false both
        /// when no row exists and when the query throws; a thrown error is logged only at Debug
        /// level, so a caller cannot tell the two cases apart.
        /// </summary>
        private bool TryGetNodeFromDB(IWorkspaceUnitOfWork work, IO.Path.IPath pPath, out Node node)
        {
            node = null;
            try
            {
                var searchedNode = work.Nodes.GetFirstByPathKey(pPath.Key, workspaceName);
                if (searchedNode == null)
                {
                    return false;
                }

                node = searchedNode;
                return true;
            }
            catch (Exception e)
            {
                log.Debug($"Error retrieving the node from DB {pPath.Key}: "+e.Message);
                return false;
            }
        }



        public bool AddFile(IFileNode fileNnode)
        {
            try
            {
                // This pattern recurs in every method: using on a null reference is legal and
                // disposes nothing. The unit of work is disposed here only when it is a per-call
                // one, never when it is the shared continuous connection.
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    // Converts the sync node into a database model tagged with this workspace.
                    // Complete then commits it, and any exception from either step turns into a
                    // false return.
                    var modelEntry = new Node(fileNnode, workspaceName);
                    work.Nodes.Add(modelEntry);
                    work.Complete();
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
        /// Builds all models first and adds them in one AddRange with a single Complete. For an
        /// empty sequence this adds nothing and returns true.
        /// </summary>
        public bool AddFiles(IEnumerable<IFileNode> fileNodes)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    var nodes = new List<Node>();
                    foreach (var fileNode in fileNodes)
                    {
                        var node = new Node(fileNode, workspaceName);
                        nodes.Add(node);
                    }

                    work.Nodes.AddRange(nodes);
                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding files failed", e);
                return false;
            }

        }

        public bool UpdateFile(IO.Path.IPath pPath, IFileNode fileNnode)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    // Stays false when the first lookup finds the node. It becomes true only when
                    // the second GetFirstByPathKey call returns the node, and in that case the
                    // tracking check below is skipped.
                    bool tracked = false;

                    if (!TryGetNodeFromDB(work, pPath, out Node node))
                    {
                        node = work.Nodes.GetFirstByPathKey(pPath.Key, workspaceName);
                        if (node != null)
                        {
                            tracked = true;
                        }
                    }

                    // An update for a missing path becomes an insert. AddFile obtains its own unit
                    // of work, and its result becomes this method's result; a per-call outer unit
                    // of work is disposed as the using block exits.
                    if (node == null)
                    {
                        //If does not exist update = create!
                        return AddFile(fileNnode);
                    }

                    // The changes from the incoming file node are copied onto the loaded model
                    // before tracking is checked. If the repository does not track the model yet,
                    // it is attached so that Update and Complete persist it.
                    node.Update(fileNnode);
                    if (!tracked && !work.Nodes.IsTracked(node))
                    {
                        work.Nodes.TryTracking(node);
                    }

                    work.Nodes.Update(node);
                    
                    work.Complete();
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
        /// Splits the pairs into existing records, which are updated in memory, and missing ones,
        /// which are collected for creation. Example: for keys a and b, where only a exists, a is
        /// updated through UpdateRange and b is passed to AddFiles.
        /// </summary>
        public bool UpdateFiles(IEnumerable<KeyValuePair<IO.Path.IPath, IFileNode>> filesToUpdate)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    var nodesToCreate = new List<IFileNode>();
                    var nodesToUpdate = new List<Node>();

                    foreach (var kv in filesToUpdate)
                    {
                        var toUpdate = TryGetNodeFromDB(work, kv.Key, out Node node);
                        if (toUpdate)
                        {
                            node.Update(kv.Value);
                            nodesToUpdate.Add(node);
                        }
                        else
                        {
                            nodesToCreate.Add(kv.Value);
                        }
                    }

                    // Every loaded model must be tracked before UpdateRange, the same as in the
                    // single-item update path.
                    foreach (var tr in nodesToUpdate)
                    {
                        if (!work.Nodes.IsTracked(tr))
                        {
                            work.Nodes.TryTracking(tr);
                        }
                    }

                    // AddFiles goes through GetCorrectUnitOfWork again. Without a continuous
                    // connection it commits in its own unit of work, before this method's
                    // Complete. Its boolean result does not affect this method's return value.
                    AddFiles(nodesToCreate);
                    work.Nodes.UpdateRange(nodesToUpdate);
                    work.Complete();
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
        /// Moves one record by rewriting its Path and PathKey. A missing source path throws inside
        /// the try block, so the caller only sees false and a Debug log entry.
        /// </summary>
        public bool RenameFile(IO.Path.IPath pOldPath, IO.Path.IPath pNewPath)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    bool tracked = false;

                    if (!TryGetNodeFromDB(work, pOldPath, out Node node))
                    {
                        node = work.Nodes.GetFirstByPathKey(pOldPath.Key, workspaceName);
                        if (node != null)
                        {
                            tracked = true;
                        }
                    }

                    if (node == null)
                    {
                        // The node is always null at this point, so the message always reads
                        // "null", followed by the workspace name.
                        throw new ArchiveNodeNotFoundExceptions("Couldn't find the node " + (node!=null?node.ToString(): "null") + " in the cache or in the database "+ workspaceName);
                    }

                    // Only this node's Path and PathKey change here; Path takes the relative form
                    // and PathKey takes the key form of the new path.
                    node.Path = pNewPath.Relative;
                    node.PathKey = pNewPath.Key;

                    if (!tracked && !work.Nodes.IsTracked(node))
                    {
                        work.Nodes.TryTracking(node);
                    }

                    work.Nodes.Update(node);

                    work.Complete();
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
        /// Deletes by path key within this workspace. A key that matches nothing is not treated as
        /// a failure by this method.
        /// </summary>
        public bool RemoveFile(IO.Path.IPath pPath)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    work.Nodes.DeleteByPathKey(pPath.Key, workspaceName);
                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove file failed", e);
                return false;
            }

        }

        /// <summary>
        /// All deletions share one unit of work and one Complete. Any exception, even on a later
        /// path, makes the whole call return false.
        /// </summary>
        public bool RemoveFiles(IEnumerable<IO.Path.IPath> pPaths)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    foreach (var pPath in pPaths)
                    {
                        work.Nodes.DeleteByPathKey(pPath.Key, workspaceName);
                    }

                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove file failed", e);
                return false;
            }

        }


        /// <summary>
        /// Looks for an existing file whose content matches, by hash and size. A null, empty or
        /// whitespace hash returns null without touching the database, and a match that is a
        /// directory, or of any other type, also gives null.
        /// </summary>
        public IFileNode GetFileByHashAndSize(IFileNode fileNode)
        {
            if (String.IsNullOrWhiteSpace(fileNode.Hash))
            {
                return null;
            }

            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? work : null)
                {
                    var node = work.Nodes.GetByHashAndSize(fileNode.Hash, fileNode.Size, workspaceName);
                    if (node == null)
                    {
                        return null;
                    }

                    if (node.GetNodeType() == NodeType.DIRECTORY)
                    {
                        return null;
                    }
                    else if (node.GetNodeType() == NodeType.FILE)
                    {
                        return new ArchiveFileNode(new ArchiveRootNode(root.Path), node);
                    }
                    return null;
                }

            }
            catch (Exception e)
            {
                log.Debug("Get file by hash and size failed", e);
                return null;
            }
        }


        /// <summary>
        /// The directory counterpart of AddFile, with the same single Add and Complete and the same
        /// handling of the unit of work.
        /// </summary>
        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    var node = new Node(directoryNode, workspaceName);

                    work.Nodes.Add(node);
                    work.Complete();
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
        /// Same batching as AddFiles: one AddRange and one Complete for the whole sequence.
        /// </summary>
        public bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    var nodes = new List<Node>();
                    foreach (var dirNode in directoryNodes)
                    {
                        var node = new Node(dirNode, workspaceName);
                        nodes.Add(node);
                    }

                    work.Nodes.AddRange(nodes);
                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Adding directories failed", e);
                return false;
            }
        }

        /// <summary>
        /// Same flow as UpdateFile. An existing record is copied over from the directory node and
        /// tracked if needed, and a missing one is created through AddDirectory, whose result is
        /// returned.
        /// </summary>
        public bool UpdateDirectory(IO.Path.IPath pPath, IDirectoryNode directoryNode)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    //Is this an update
                    bool tracked = false;
                    if (!TryGetNodeFromDB(work, pPath, out Node node))
                    {
                        node = work.Nodes.GetFirstByPathKey(pPath.Key, workspaceName);
                        if (node != null)
                        {
                            tracked = true;
                        }

                    }

                    if (node == null)
                    {
                        //If does not exist update = create!
                        return AddDirectory(directoryNode);
                    }

                    node.Update(directoryNode);
                    if (!tracked && !work.Nodes.IsTracked(node))
                    {
                        work.Nodes.TryTracking(node);
                    }

                    work.Nodes.Update(node);
                    
                    work.Complete();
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
        /// Same split as UpdateFiles. The missing directories go to AddDirectories, which commits
        /// separately unless a continuous connection is open, and its result is ignored.
        /// </summary>
        public bool UpdateDirectories(IEnumerable<KeyValuePair<IO.Path.IPath, IDirectoryNode>> directoriesToUpdate)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    var nodesToCreate = new List<IDirectoryNode>();
                    var nodesToUpdate = new List<Node>();

                    foreach (var kv in directoriesToUpdate)
                    {
                        var toUpdate = TryGetNodeFromDB(work, kv.Key, out Node node);
                        if (toUpdate)
                        {
                            node.Update(kv.Value);
                            nodesToUpdate.Add(node);
                        }
                        else
                        {
                            nodesToCreate.Add(kv.Value);
                        }
                    }

                    foreach (var tr in nodesToUpdate)
                    {
                        if (!work.Nodes.IsTracked(tr))
                        {
                            work.Nodes.TryTracking(tr);
                        }
                    }

                    AddDirectories(nodesToCreate);
                    work.Nodes.UpdateRange(nodesToUpdate);
                    work.Complete();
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
        /// Uses the repository's tree delete by path key, where RemoveFile uses the single-key
        /// delete.
        /// </summary>
        public bool RemoveDirectory(IO.Path.IPath pPath)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    work.Nodes.DeleteTreeByPathKey(pPath.Key, workspaceName);
                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove directory failed", e);
                return false;
            }

        }

        /// <summary>
        /// Applies the tree delete to each path, in one unit of work with one commit at the end.
        /// </summary>
        public bool RemoveDirectories(IEnumerable<IO.Path.IPath> pPaths)
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    foreach (var pPath in pPaths)
                    {
                        work.Nodes.DeleteTreeByPathKey(pPath.Key, workspaceName);
                    }

                    work.Complete();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("Remove directory failed", e);
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the Type property. Any type other than FILE is treated as a directory, and
        /// if the object does not implement the matching interface, the as cast passes null on.
        /// </summary>
        public bool AddNode(INodeInfo node)
        {
            if (node.Type == NodeType.FILE)
            {
                var fileNode = node as IFileNode;
                return AddFile(fileNode);
            }
            else
            {
                var directoryNode = node as IDirectoryNode;
                return AddDirectory(directoryNode);
            }

        }

        /// <summary>
        /// Splits by interface, not by the Type property, so an object implementing both interfaces
        /// would be added twice. The non-short-circuit &amp; runs both batches even if the first
        /// fails. Example: AddFiles false and AddDirectories true gives false, with the directories
        /// still committed.
        /// </summary>
        public bool AddNodes(IEnumerable<INodeInfo> nodes)
        {
            // These are lazy LINQ queries, so nodes is enumerated again by each of AddFiles and
            // AddDirectories.
            IEnumerable<IFileNode> files = nodes
                    .Where(n => n is IFileNode)
                    .Select(n => n as IFileNode);

            IEnumerable<IDirectoryNode> directories = nodes
                .Where(n => n is IDirectoryNode)
                .Select(n => n as IDirectoryNode);

            return AddFiles(files) & AddDirectories(directories);
        }

        public bool UpdateNode(INodeInfo node)
        {
            return UpdateNode(node.Path, node);
        }

        /// <summary>
        /// Keys each node by its own Path. Two nodes with equal paths make ToDictionary throw
        /// ArgumentException, which is not caught here. The dictionary then binds to the key-value
        /// overload below.
        /// </summary>
        public bool UpdateNodes(IEnumerable<INodeInfo> nodes)
        {
            Dictionary<IO.Path.IPath, INodeInfo> ToUpdate = nodes.ToDictionary(n => n.Path, n => n);

            return UpdateNodes(ToUpdate);
        }

        /// <summary>
        /// Dispatches on Type in the same way as AddNode, sending the explicit path to UpdateFile
        /// or UpdateDirectory.
        /// </summary>
        public bool UpdateNode(IO.Path.IPath pPath, INodeInfo node)
        {
            if (node.Type == NodeType.FILE)
            {
                var fileNode = node as IFileNode;
                return UpdateFile(pPath, fileNode);
            }
            else
            {
                var directoryNode = node as IDirectoryNode;
                return UpdateDirectory(pPath, directoryNode);
            }
        }

        /// <summary>
        /// Splits the pairs into file and directory dictionaries, again by interface. Both updates
        /// run because of the non-short-circuit &amp;, and the result is true only if both succeed.
        /// Duplicate keys in the input make ToDictionary throw out of this method.
        /// </summary>
        public bool UpdateNodes(IEnumerable<KeyValuePair<IO.Path.IPath, INodeInfo>> nodes)
        {
            Dictionary<IO.Path.IPath, IFileNode> Files = nodes
                .Where(kv => kv.Value is IFileNode)
                .ToDictionary(kv => kv.Key, kv => kv.Value as IFileNode);

            Dictionary<IO.Path.IPath, IDirectoryNode> Directories = nodes
                .Where(kv => kv.Value is IDirectoryNode)
                .ToDictionary(kv => kv.Key, kv => kv.Value as IDirectoryNode);

            return UpdateFiles(Files) & UpdateDirectories(Directories);
        }

        /// <summary>
        /// Files go to the single-key delete. Any other type takes the directory path through
        /// RemoveDirectory's tree delete.
        /// </summary>
        public bool RemoveNode(INodeInfo node)
        {
            if (node.Type == NodeType.FILE)
            {
                return RemoveFile(node.Path);
            }
            else
            {
                return RemoveDirectory(node.Path);
            }
        }

        /// <summary>
        /// Collects paths by interface type. Both lazy queries enumerate nodes when the remove
        /// methods iterate them, and both removals always run.
        /// </summary>
        public bool RemoveNodes(IEnumerable<INodeInfo> nodes)
        {
            IEnumerable<IO.Path.IPath> FilesPaths = nodes
                    .Where(n => n is IFileNode)
                    .Select(n => n.Path);

            IEnumerable<IO.Path.IPath> DirectoriesPaths = nodes
                .Where(n => n is IDirectoryNode)
                .Select(n => n.Path);


            return RemoveFiles(FilesPaths) & RemoveDirectories(DirectoriesPaths);
        }

        /// <summary>
        /// Finds the record for the path and wraps it as a directory or file node bound to the
        /// archive root. A missing record, an unknown node type or a database error all give false
        /// with node left null.
        /// </summary>
        public bool TryGetNode(IO.Path.IPath pPath, out INodeInfo node)
        {
            node = null;

            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    if (!TryGetNodeFromDB(work, pPath, out Node nodeModel))
                    {
                        return false;
                    }

                    if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                    {
                        node = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), nodeModel);
                        return true;
                    }
                    else if (nodeModel.GetNodeType() == NodeType.FILE)
                    {
                        node = new ArchiveFileNode(new ArchiveRootNode(root.Path), nodeModel);
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                log.Debug("Try get node failed", e);
                return false;
            }

        }

        /// <summary>
        /// Performs no separate casing-aware lookup; it returns the same result as TryGetNode.
        /// </summary>
        public bool TryGetNodeWithCasing(IO.Path.IPath pPath, out INodeInfo node)
        {
            return TryGetNode(pPath, out node);
        }

        /// <summary>
        /// Returns false for directories, so a caller cannot tell a directory at this path from a
        /// missing path.
        /// </summary>
        public bool TryGetFileNode(IO.Path.IPath pPath, out IFileNode fileNode)
        {
            fileNode = null;

            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    if (!TryGetNodeFromDB(work, pPath, out Node nodeModel))
                    {
                        return false;
                    }

                    if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                    {
                        return false;
                    }
                    else if (nodeModel.GetNodeType() == NodeType.FILE)
                    {
                        fileNode = new ArchiveFileNode(new ArchiveRootNode(root.Path), nodeModel);
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                log.Debug("Try get file node failed", e);
                return false;
            }
        }

        /// <summary>
        /// Delegates unchanged to TryGetFileNode.
        /// </summary>
        public bool TryGetFileNodeWithCasing(IO.Path.IPath pPath, out IFileNode fileNode)
        {
            return TryGetFileNode(pPath, out fileNode);
        }

        /// <summary>
        /// Succeeds only when the record at the path is a directory. Files and unknown types give
        /// false without logging.
        /// </summary>
        public bool TryGetDirectoryNode(IO.Path.IPath pPath, out IDirectoryNode directoryNode)
        {
            directoryNode = null;

            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    if (!TryGetNodeFromDB(work, pPath, out Node nodeModel))
                    {
                        return false;
                    }

                    if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                    {
                        directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), nodeModel);
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                log.Debug("Try get directory node failed on " + pPath.Key, e);
                return false;
            }
        }

        /// <summary>
        /// Delegates unchanged to TryGetDirectoryNode.
        /// </summary>
        public bool TryGetDirectoryNodeWithCasing(IO.Path.IPath pPath, out IDirectoryNode directoryNode)
        {
            return TryGetDirectoryNode(pPath, out directoryNode);
        }

        /// <summary>
        /// This is an iterator, so nothing runs, and no unit of work is obtained, until the caller
        /// starts enumerating. A query error is logged and leaves the list empty, so the caller
        /// gets no children instead of an exception.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoryChildren(IO.Path.IPath pPath)
        {

            var nodeModels = new List<Node>();

            // The unit of work is obtained outside the try block, so an exception from
            // GetUnitOfWork reaches whoever enumerates the result.
            var work = GetCorrectUnitOfWork(workspaceName);
            using (continuousDatabaseConnection==null? work : null)
            {

                try
                {
                    nodeModels = work.Nodes.GetChildNodesByParentKey(pPath.Key, workspaceName);
                }
                catch (Exception e)
                {
                    log.Debug("Try get directory children failed for directory " + pPath.Key, e);
                }
            }

            // The models are already loaded when the unit of work is disposed, so yielding happens
            // after the database work is finished. Each model is validated first, and types other
            // than FILE and DIRECTORY are skipped.
            foreach (var nodeModel in nodeModels)
            {
                nodeModel.Validate();

                if (nodeModel.GetNodeType() == NodeType.FILE)
                {
                    yield return new ArchiveFileNode(new ArchiveRootNode(root.Path), nodeModel);
                }
                else if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                {
                    yield return new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), nodeModel);
                }
            }
        }

        /// <summary>
        /// Lazily concatenates the children of each path in list order. Each path runs its own
        /// query, with its own unit of work unless a continuous connection is open.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoriesChildren(List<IO.Path.IPath> pPaths)
        {
            foreach (var pPath in pPaths)
            {
                foreach (var node in GetDirectoryChildren(pPath))
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Same flow as GetDirectoryChildren, except that the ACL list is passed to the repository
        /// query that selects the children.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoryChildrenWithPermission(IO.Path.IPath pPath, List<Acl> pAcls)
        {
            List<Node> nodeModels = new List<Node>();

            var work = GetCorrectUnitOfWork(workspaceName);
            using (continuousDatabaseConnection==null? work : null)
            {
                try
                {
                    nodeModels = work.Nodes.GetChildNodesWithPermissionByParentKey(pPath.Key, pAcls, workspaceName);
                }
                catch (Exception e)
                {
                    log.Debug("Try get directory children failed for directory " + pPath.Key, e);
                }
            }

            foreach (var nodeModel in nodeModels)
            {
                nodeModel.Validate();

                if (nodeModel.GetNodeType() == NodeType.FILE)
                {
                    yield return new ArchiveFileNode(new ArchiveRootNode(root.Path), nodeModel);
                }
                else if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                {
                    yield return new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), nodeModel);
                }
            }
        }

        /// <summary>
        /// Lazily concatenates the permission-filtered children of each path, applying the same ACL
        /// list to each.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoriesChildrenWithPermission(List<IO.Path.IPath> pPaths, List<Acl> pAcls)
        {
            foreach (var pPath in pPaths)
            {
                foreach (var node in GetDirectoryChildrenWithPermission(pPath, pAcls))
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Truncates the node table through the repository. Truncate receives no workspace name,
        /// and failures return false without being logged.
        /// </summary>
        public bool Clear()
        {
            try
            {
                var work = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection==null? work : null)
                {
                    work.Nodes.Truncate();
                    work.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves each path on its own, so one failing path does not stop the others. Found nodes
        /// go to foundNodes, and each failing path gets at most one response code in
        /// errorsOnNodePaths; the first one recorded wins.
        /// </summary>
        public void GetNodes(List<IO.Path.IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IO.Path.IPath, global::Messaging.Enum.ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<INodeInfo>();
            errorsOnNodePaths = new Dictionary<IO.Path.IPath, global::Messaging.Enum.ResponseCode>();

            // Obtained outside the loop's try blocks, so a failure to open a unit of work
            // propagates to the caller. In that case both out collections have already been
            // created empty.
            var work = GetCorrectUnitOfWork(workspaceName);

            using (continuousDatabaseConnection==null? work : null)
            {
                foreach (var pPath in pPaths)
                {
                    try
                    {
                        // A key can match several records. All of them are wrapped and added, and
                        // null entries are skipped.
                        List<Node> nodeModels =
                            work.Nodes.GetByPathKey(pPath.Key, workspaceName).ToList();

                        if (nodeModels.Count == 0)
                        {
                            if (!errorsOnNodePaths.ContainsKey(pPath))
                            {
                                errorsOnNodePaths.Add(pPath, global::Messaging.Enum.ResponseCode.NodeNotFound);
                            }
                            continue;
                        }

                        foreach (var nodeModel in nodeModels)
                        {
                            if (nodeModel == null)
                            {
                                continue;
                            }

                            if (nodeModel.GetNodeType() == NodeType.DIRECTORY)
                            {
                                foundNodes.Add(new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), nodeModel));
                            }
                            else if (nodeModel.GetNodeType() == NodeType.FILE)
                            {
                                foundNodes.Add(new ArchiveFileNode(new ArchiveRootNode(root.Path), nodeModel));
                            }
                        }
                    }
                    catch (global::Messaging.SyncException se)
                    {
                        if (!errorsOnNodePaths.ContainsKey(pPath))
                        {
                            errorsOnNodePaths.Add(pPath, se.Code);
                        }
                    }
                    catch (Exception)
                    {
                        if (!errorsOnNodePaths.ContainsKey(pPath))
                        {
                            errorsOnNodePaths.Add(pPath, global::Messaging.Enum.ResponseCode.UnexpectedError);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds events for the whole subtree below the event's node in depth-first order. Each
        /// directory event comes directly before its descendants' events. Every child event copies
        /// the parent's event type, rename-candidate flag and skip flag, and is marked as coming
        /// from the archive side.
        /// </summary>
        public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
        {
            List<INodeEvent> collectedNodeEvents = new List<INodeEvent>();

            foreach (var childNodeInfo in GetDirectoryChildren(nodeEvent.Node.Path))
            {
                if (childNodeInfo.Type == NodeType.DIRECTORY)
                {
                    INodeEvent childNodeEvent = new NodeEvent(childNodeInfo, nodeEvent.EventType, SyncPathType.Archive, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    collectedNodeEvents.Add(childNodeEvent);
                    // The recursion issues one GetDirectoryChildren query per directory. On a deep
                    // tree without a continuous connection, each query opens and disposes its own
                    // unit of work.
                    collectedNodeEvents.AddRange(GetChildNodeEvents(childNodeEvent));
                }
                if (childNodeInfo.Type == NodeType.FILE)
                {
                    INodeEvent childNodeEvent = new NodeEvent(childNodeInfo, nodeEvent.EventType, SyncPathType.Archive, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    collectedNodeEvents.Add(childNodeEvent);
                }
            }

            return collectedNodeEvents;
        }

        /// <summary>
        /// Walks up from the path's parent toward the root and returns the nearest ancestor that
        /// exists in the archive as a directory. Example: for a/b/c.txt it tries a/b and then a,
        /// and stops when it reaches a parent whose Relative is empty. The root itself is never
        /// returned.
        /// </summary>
        public bool TryGetDeepestParentForPath(IO.Path.IPath pPath, out IDirectoryNode parentNode)
        {
            parentNode = null;

            // A path with no parent, or one directly under the root, has no ancestor to look up.
            if (pPath.Parent == null || pPath.Parent.Relative == "")
            {
                return false;
            }

            var test = pPath.Parent;
            while (test.Relative != "")
            {
                if (TryGetDirectoryNode(test, out IDirectoryNode node))
                {
                    parentNode = node;
                    return true;
                }

                test = test.Parent;
            }

            return false;
        }

        #region IDispose

        /// <summary>
        /// Standard dispose pattern: the finalizer is suppressed after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool disposed;

        /// <summary>
        /// Only marks the instance as disposed, and ignores the disposing argument. It releases
        /// nothing itself; the continuous connection is disposed only by
        /// CloseContinuousDatabaseConnection.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called. It takes the same flag-setting path with
        /// disposing false.
        /// </summary>
        ~Archive()
        {
            Dispose(false);
        }
        #endregion
    }
}
