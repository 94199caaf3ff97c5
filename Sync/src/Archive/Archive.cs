/*
 * Stores and looks up the file and directory records of one workspace through a unit-of-work
 * database layer. Each public operation gets a unit of work, reads or writes Node records, and
 * commits with Complete. The unit of work is either a shared continuous connection, opened and
 * closed explicitly under a lock, or a fresh one from the subclass factory, which the using
 * statement then disposes at the end of the call. Mutating calls log failures and return false,
 * while lookups log and rethrow. Node-level methods dispatch to the file or directory methods by
 * node type.
 */
using DB;
using IO;
using IO.Path;
using Logging;
using Messaging;
using Messaging.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;

namespace Sync.Archive
{
    using Node = SyncLib.DB.Models.Node;
    /// <summary>
    /// Base for archives that differ only in how they create a unit of work; every query and write
    /// below is scoped by workspaceName.
    /// </summary>
    public abstract class Archive : IArchive
    {
        /// <summary>
        /// Used only to build an ArchiveRootNode for each node returned by the lookup methods.
        /// </summary>
        protected readonly IRootNode root;
        protected readonly ILog log = LogManager.GetClassLogger(typeof(Archive));
        /// <summary>
        /// While null, every operation opens its own unit of work and disposes it afterwards; once
        /// set, all operations share this one and nothing below disposes it except
        /// CloseContinuousDatabaseConnection.
        /// </summary>
        protected IWorkspaceUnitOfWork continuousDatabaseConnection = null;
        protected readonly string workspaceName = "";
        /// <summary>
        /// Guards reads and writes of continuousDatabaseConnection; it is not held during the
        /// database work itself.
        /// </summary>
        private readonly object uowLock = new object();
        protected bool disposed = false;

        /// <summary>
        /// Subclass factory for a unit of work on the named workspace; when no continuous
        /// connection is open, the calling method owns the result and disposes it through its using
        /// block.
        /// </summary>
        protected abstract IWorkspaceUnitOfWork GetUnitOfWork(string pName);

        public Archive(IRootNode rootPath, string workspaceName)
        {
            root = rootPath;
            this.workspaceName = workspaceName;
        }

        public bool Loaded => true;

        /// <summary>
        /// Returns the shared connection if one is open, otherwise a new unit of work. The lock
        /// covers only the field check, so the factory call runs outside it.
        /// </summary>
        protected IWorkspaceUnitOfWork GetCorrectUnitOfWork(string workspaceName)
        {
            lock(uowLock)
            {
                if(continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }

            return GetUnitOfWork(workspaceName);
        }

        /// <summary>
        /// Assigns a new unit of work without looking at any one already held; pair each call with
        /// CloseContinuousDatabaseConnection, which disposes the shared unit of work.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock(uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork(workspaceName);
                return true;
            }
        }

        /// <summary>
        /// Safe to call repeatedly: with no open connection it does nothing and still returns true.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock(uowLock)
            {

                if (continuousDatabaseConnection != null)
                {
                    // Disposing before clearing the field means later operations fall back to
                    // per-call units of work.
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns false only when the lookup yields null; database errors are logged and rethrown,
        /// so the mutators' catch blocks turn them into false and the lookup methods pass them on.
        /// </summary>
        private bool TryGetNodeFromDB(IWorkspaceUnitOfWork work,  IPath pPath, out Node node)
        {
            node = null;
            try
            {
                var n = work.Nodes.GetByPathKey(pPath.Key, workspaceName);

                if (n == null)
                {
                    return false;
                }

                node = n;
                return true;
            }
            catch (Exception ex)
            {
                log.Debug($"Error retrieving the node from DB {pPath.Key}: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Inserts one new record built from the file node and commits it on its own.
        /// </summary>
        public bool AddFile(IFileNode fileNnode)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                // using accepts a null resource, so this disposes workspaceDB only when it was
                // freshly created; with a continuous connection open the shared unit of work stays
                // alive.
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    var node = new Node(fileNnode, workspaceName);
                    workspaceDB.Nodes.Add(node);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one from Complete, is logged at Debug level and reported
                // as false rather than thrown.
                log.Debug("Adding file failed", ex);
                return false;
            }
        }

        /// <summary>
        /// All records are added with one AddRange and committed with a single Complete, so an
        /// empty sequence still performs a commit with nothing to write.
        /// </summary>
        public bool AddFiles(IEnumerable<IFileNode> fileNodes)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    List<Node> nodeList = new List<Node>();
                    foreach(IFileNode f in fileNodes)
                    {
                        nodeList.Add(new Node(f, workspaceName));
                    }
                    workspaceDB.Nodes.AddRange(nodeList);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding files failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Updates the stored record for pPath from fileNnode, or inserts it when no record exists.
        /// </summary>
        public bool UpdateFile(IPath pPath, IFileNode fileNnode)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    bool fromCash = false;

                    // If the first lookup returns false, a second GetByPathKey lookup with the
                    // same key is made; a hit there sets fromCash.
                    if (!TryGetNodeFromDB(workspaceDB, pPath, out Node node))
                    {
                        node = workspaceDB.Nodes.GetByPathKey(pPath.Key, workspaceName);
                        if (node != null)
                        {
                            fromCash = true;
                        }
                    }

                    if (node == null)
                    {
                        // AddFile gets its own unit of work, which is the shared one when a
                        // continuous connection is open and a second new one otherwise, while this
                        // one is still inside its using block.
                        return AddFile(fileNnode);
                    }

                    node.Update(fileNnode);

                    // Tracking is only attempted for a node found by the first lookup; a node from
                    // the second lookup goes straight to Update.
                    if (!fromCash && !workspaceDB.Nodes.IsTracked(node))
                    {
                        workspaceDB.Nodes.TryTracking(node);
                    }

                    workspaceDB.Nodes.Update(node);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Updating file failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Splits the input into records that exist, which are changed in place, and paths with no
        /// record, which are inserted through AddFiles.
        /// </summary>
        public bool UpdateFiles(IEnumerable<KeyValuePair<IPath, IFileNode>> filesToUpdate)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    List<IFileNode> notPresentInDB = new List<IFileNode>();
                    List<Node> allNodes = new List<Node>();

                    foreach (KeyValuePair<IPath, IFileNode> func in filesToUpdate)
                    {
                        if (TryGetNodeFromDB(workspaceDB, func.Key, out Node node))
                        {
                            node.Update(func.Value);
                            allNodes.Add(node);
                        }
                        else
                        {
                            notPresentInDB.Add(func.Value);
                        }
                    }

                    // All existing nodes are made tracked before UpdateRange so that the single
                    // Complete below writes every change.
                    foreach (Node n in allNodes)
                    {
                        if (!workspaceDB.Nodes.IsTracked(n))
                        {
                            workspaceDB.Nodes.TryTracking(n);
                        }
                    }

                    // The result of AddFiles is ignored, so a failed insert of missing records
                    // does not change the value returned here. Without a continuous connection the
                    // inserts commit in their own unit of work before the updates below.
                    AddFiles(notPresentInDB);

                    workspaceDB.Nodes.UpdateRange(allNodes);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Updating files failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Moves one record to pNewPath by rewriting only its Path and PathKey; a missing record
        /// raises ArchiveNodeNotFoundExceptions, which the catch below turns into false.
        /// </summary>
        public bool RenameFile(IPath pOldPath, IPath pNewPath)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    bool onlyDB = false;
                    // Same two-step lookup as UpdateFile; onlyDB set by the second lookup skips
                    // the tracking step.
                    if (!TryGetNodeFromDB(workspaceDB, pOldPath, out Node node))
                    {
                        node = workspaceDB.Nodes.GetByPathKey(pOldPath.Key, workspaceName);
                        if (node != null)
                        {
                            onlyDB = true;
                        }
                    }

                    if (node == null)
                    {
                        throw new ArchiveNodeNotFoundExceptions($"Couldn't find the node {pOldPath.Key} in the cache or in the database {workspaceName}");
                    }

                    node.Path = pNewPath.Relative;
                    node.PathKey = pNewPath.Key;

                    if (!onlyDB && !workspaceDB.Nodes.IsTracked(node))
                    {
                        workspaceDB.Nodes.TryTracking(node);
                    }

                    workspaceDB.Nodes.Update(node);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Rename file failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Written from its callers (048 ClientHybridArchive, 009 WritableIndexComponent): moves the directory record
        /// and every record below it to the new path, as RenameFile does for one file.
        /// </summary>
        public bool RenameDirectory(IPath pOldPath, IPath pNewPath)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    // The directory itself must exist; otherwise the exception is caught below and
                    // the method returns false.
                    var node = workspaceDB.Nodes.GetByPathKey(pOldPath.Key, workspaceName)
                        ?? throw new ArchiveNodeNotFoundExceptions($"Couldn't find the node {pOldPath.Key} in the database {workspaceName}");
                    // Builds the key prefix of every descendant. For example, old key "a\b/" is
                    // trimmed to "a\b" and gets the platform separator appended, giving "a\b\" on
                    // Windows, so a sibling such as "a\bc" is not matched.
                    string childKeyPrefix = pOldPath.Key.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
                    var nodes = workspaceDB.Nodes.Find(n => n.WorkspaceName == workspaceName && n.PathKey.StartsWith(childKeyPrefix)).ToList();
                    // The directory record is added after its descendants so the same loop
                    // rewrites it too; it is told apart below by reference comparison with node.
                    nodes.Add(node);
                    foreach (var n in nodes)
                    {
                        // Swaps the old relative prefix for the new one. For example, old "a\b",
                        // new "a\c", Path "a\b\x.txt" becomes "a\c\x.txt". This relies on every
                        // Path starting with pOldPath.Relative.
                        n.Path = pNewPath.Relative + n.Path.Substring(pOldPath.Relative.Length);
                        // The key is rebuilt as the lowercase of the new Path, not taken from
                        // pNewPath.Key.
                        n.PathKey = n.Path.ToLower();
                        // The moved directory takes the new location's parent, or "" when it has
                        // none. Descendants get their old Parent re-prefixed, so a Parent of
                        // "a\b\d" becomes "a\c\d".
                        n.Parent = n == node ? (pNewPath.Parent?.Relative ?? "") : pNewPath.Relative + n.Parent.Substring(pOldPath.Relative.Length);
                        n.ParentKey = n.Parent.ToLower();
                    }
                    // All rewritten records are saved in one UpdateRange and committed together.
                    workspaceDB.Nodes.UpdateRange(nodes);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Rename directory failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the record whose key matches pPath within this workspace and commits
        /// immediately.
        /// </summary>
        public bool RemoveFile(IPath pPath)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    workspaceDB.Nodes.DeleteByPathKey(pPath.Key, workspaceName);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Remove file failed", ex);
                return false;
            }
        }

        /// <summary>
        /// All deletions share one unit of work and are committed by a single Complete after the
        /// loop.
        /// </summary>
        public bool RemoveFiles(IEnumerable<IPath> pPaths)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    foreach (IPath path in pPaths)
                    {
                        workspaceDB.Nodes.DeleteByPathKey(path.Key, workspaceName);
                    }
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Remove file failed", ex);
                return false;
            }
        }

        //Directories
        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    // Same flow as AddFile, with the record built from a directory node.
                    var node = new Node(directoryNode, workspaceName);
                    workspaceDB.Nodes.Add(node);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding directory failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as AddFiles: one AddRange and one Complete for all directory records.
        /// </summary>
        public bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    var nodes = new List<Node>();
                    foreach (IDirectoryNode d in directoryNodes)
                    {
                        nodes.Add(new Node(d, workspaceName));
                    }
                    workspaceDB.Nodes.AddRange(nodes);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Adding directories failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of UpdateFile for directories, including the second lookup and the fallback to
        /// AddDirectory when no record exists.
        /// </summary>
        public bool UpdateDirectory(IPath pPath, IDirectoryNode directoryNode)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    bool fromCash = false;

                    if (!TryGetNodeFromDB(workspaceDB, pPath, out Node node))
                    {
                        node = workspaceDB.Nodes.GetByPathKey(pPath.Key, workspaceName);
                        if (node != null)
                        {
                            fromCash = true;
                        }
                    }

                    if (node == null)
                    {
                        return AddDirectory(directoryNode);
                    }

                    node.Update(directoryNode);

                    if (!fromCash && !workspaceDB.Nodes.IsTracked(node))
                    {
                        workspaceDB.Nodes.TryTracking(node);
                    }

                    workspaceDB.Nodes.Update(node);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Updating directory failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of UpdateFiles: existing records are changed and saved together, missing ones are
        /// inserted through AddDirectories, whose result is ignored.
        /// </summary>
        public bool UpdateDirectories(IEnumerable<KeyValuePair<IPath, IDirectoryNode>> directoriesToUpdate)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    var notPresentInDB = new List<IDirectoryNode>();
                    var allNodes = new List<Node>();

                    foreach (KeyValuePair<IPath, IDirectoryNode> func in directoriesToUpdate)
                    {
                        if (TryGetNodeFromDB(workspaceDB, func.Key, out Node node))
                        {
                            node.Update(func.Value);
                            allNodes.Add(node);
                        }
                        else
                        {
                            notPresentInDB.Add(func.Value);
                        }
                    }

                    foreach (Node n in allNodes)
                    {
                        if(!workspaceDB.Nodes.IsTracked(n))
                        {
                            workspaceDB.Nodes.TryTracking(n);
                        }
                    }

                    AddDirectories(notPresentInDB);

                    workspaceDB.Nodes.UpdateRange(allNodes);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Updating directories failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Unlike RemoveFile, this uses the tree form of deletion for the given key.
        /// </summary>
        public bool RemoveDirectory(IPath pPath)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    workspaceDB.Nodes.DeleteTreeByPathKey(pPath.Key, workspaceName);
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Remove directory failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Any path with a null or empty Relative, such as the root, makes this truncate the whole
        /// node set instead of deleting the listed trees. Truncate takes no workspace name.
        /// </summary>
        public bool RemoveDirectories(IEnumerable<IPath> pPaths)
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    if (pPaths.Any(p => string.IsNullOrEmpty(p.Relative)))
                    {
                        workspaceDB.Nodes.Truncate();
                    }
                    else
                    {
                        foreach (IPath path in pPaths)
                        {
                            workspaceDB.Nodes.DeleteTreeByPathKey(path.Key, workspaceName);
                        }
                    }
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Remove directory failed", ex);
                return false;
            }
        }

        //Nodes

        public bool AddNode(INodeInfo node)
        {
            // The second block has no else keyword but runs only when the first returns nothing,
            // so every type other than File is handled as a directory. The as casts yield null
            // when the object does not implement the expected interface.
            if (node.Type == NodeType.File)
            {                
                var fileNode = node as IFileNode;
                return AddFile(fileNode);
            }
            {
                var directoryNode = node as IDirectoryNode;
                return AddDirectory(directoryNode);
            }
        }

        public bool AddNodes(IEnumerable<INodeInfo> nodes)
        {
            // Files and directories are split by implemented interface, not by Type; the queries
            // are lazy and are enumerated inside AddFiles and AddDirectories.
            var fileNodes = nodes.Where(n => n is IFileNode).Select(n => n as IFileNode);
            var directoryNodes = nodes.Where(n => n is IDirectoryNode).Select(n => n as IDirectoryNode);

            // The non-short-circuit & makes both inserts run even when the first fails; the result
            // is true only if both succeed, and each commits separately.
            return AddFiles(fileNodes) & AddDirectories(directoryNodes);
        }

        /// <summary>
        /// Uses the node's own Path as the lookup key.
        /// </summary>
        public bool UpdateNode(INodeInfo node)
        {
            return UpdateNode(node.Path, node);
        }

        public bool UpdateNodes(IEnumerable<INodeInfo> nodes)
        {
            // ToDictionary throws ArgumentException when two nodes share an equal Path, and that
            // exception is not caught here. The dictionary is passed to the key/value overload
            // below.
            var nodesByPath = nodes.ToDictionary(n => n.Path, n => n);
            return UpdateNodes(nodesByPath);
        }

        public bool UpdateNode(IPath pPath, INodeInfo node)
        {
            // Same dispatch rule as AddNode: anything that is not File goes to UpdateDirectory.
            if (node.Type == NodeType.File)
            {
                var fileNode = node as IFileNode;
                return UpdateFile(pPath, fileNode);
            }
            {
                var directoryNode = node as IDirectoryNode;
                return UpdateDirectory(pPath, directoryNode);
            }
        }

        public bool UpdateNodes(IEnumerable<KeyValuePair<IPath, INodeInfo>> nodes)
        {
            var files = nodes.Where(kv => kv.Value is IFileNode).ToDictionary(kv => kv.Key, kv => kv.Value as IFileNode);
            var directories = nodes.Where(kv => kv.Value is IDirectoryNode).ToDictionary(kv => kv.Key, kv => kv.Value as IDirectoryNode);

            // Both updates run because of the non-short-circuit &; true only when both report
            // success.
            return UpdateFiles(files) & UpdateDirectories(directories);
        }

        public bool RemoveNode(INodeInfo node)
        {
            // Non-file types are removed with RemoveDirectory and so use the tree deletion.
            if (node.Type == NodeType.File)
            {
                return RemoveFile(node.Path);
            }
            {
                return RemoveDirectory(node.Path);
            }
        }

        public bool RemoveNodes(IEnumerable<INodeInfo> nodes)
        {
            // If the directory list contains a path with an empty Relative, RemoveDirectories
            // truncates the whole node set.
            var files = nodes.Where(n => n is IFileNode).Select(n => n.Path);
            var directories = nodes.Where(n => n is IDirectoryNode).Select(n => n.Path);
            return RemoveFiles(files) & RemoveDirectories(directories);
        }

        /// <summary>
        /// Wraps the stored record in an ArchiveDirectoryNode or ArchiveFileNode rooted at
        /// root.Path. It returns false when no record exists or when the stored type is neither,
        /// and rethrows lookup errors instead of returning false.
        /// </summary>
        public bool TryGetNode(IPath pPath, out INodeInfo node)
        {
            node = null;
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    if (!TryGetNodeFromDB(workspaceDB, pPath, out Node n))
                    {
                        return false;
                    }

                    if (n.GetNodeType() == NodeType.Directory)
                    {
                        node = new ArchiveDirectoryNode( new ArchiveRootNode(root.Path), n);
                        return true;
                    }
                    else
                    {
                        if (n.GetNodeType() == NodeType.File)
                        {
                            node = new ArchiveFileNode(new ArchiveRootNode(root.Path), n);
                            return true;
                        }
                    }

                    return false;
                }

            }
            catch (Exception ex)
            {
                log.Debug("Try get node failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Has the same behaviour as TryGetNode; no separate case handling is done here.
        /// </summary>
        public bool TryGetNodeWithCasing(IPath pPath, out INodeInfo node)
        {
            return TryGetNode(pPath, out node);
        }

        /// <summary>
        /// A record that exists but is a directory yields false, the same result as a missing
        /// record.
        /// </summary>
        public bool TryGetFileNode(IPath pPath, out IFileNode fileNode)
        {
            fileNode = null;
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    if (!TryGetNodeFromDB(workspaceDB, pPath, out Node n))
                    {
                        return false;
                    }

                    if (n.GetNodeType() == NodeType.Directory)
                    {
                        return false;
                    }
                    else
                    {
                        if (n.GetNodeType() == NodeType.File)
                        {
                            fileNode = new ArchiveFileNode(new ArchiveRootNode(root.Path), n);
                            return true;
                        }
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Try get file node failed", ex);
                throw;
            }
        }

        public bool TryGetFileNodeWithCasing(IPath pPath, out IFileNode fileNode)
        {
            return TryGetFileNode(pPath, out fileNode);
        }

        /// <summary>
        /// Only a Directory-typed record succeeds; a file at the same key yields false.
        /// </summary>
        public bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode)
        {
            directoryNode = null;
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    if (!TryGetNodeFromDB(workspaceDB, pPath, out Node n))
                    {
                        return false;
                    }

                    if (n.GetNodeType() == NodeType.Directory)
                    {
                        directoryNode = new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), n);
                        return true;
                    }


                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Try get directory node failed on " + pPath.Key, ex);
                throw;
            }
        }

        public bool TryGetDirectoryNodeWithCasing(IPath pPath, out IDirectoryNode directoryNode)
        {
            return TryGetDirectoryNode(pPath, out directoryNode);
        }

        /// <summary>
        /// The count comes straight from the repository for this key and workspace; errors are
        /// logged and rethrown, and because GetCorrectUnitOfWork is outside the try, its failures
        /// are not logged here.
        /// </summary>
        public long GetDirectoryChildCount(IPath pPath)
        {
            var workspaceDB = GetCorrectUnitOfWork(workspaceName);
            using (continuousDatabaseConnection == null ? workspaceDB : null)
            {
                try
                {
                    return workspaceDB.Nodes.GetChildNodeCount(pPath.Key, workspaceName);
                }
                catch (Exception ex)
                {
                    log.Debug("Try get directory children counnt failed for directory " + pPath.Key, ex);
                    throw;
                }
            }
        }

        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Returns -1 on any error, so callers can tell a failure apart from an empty archive;
        /// nothing is logged. The Count call takes no workspace name.
        /// </summary>
        public long Count()
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    return workspaceDB.Nodes.Count();
                }
            }catch(Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Truncates and commits; failures return false without logging.
        /// </summary>
        public bool Clear()
        {
            try
            {
                var workspaceDB = GetCorrectUnitOfWork(workspaceName);
                using (continuousDatabaseConnection == null ? workspaceDB : null)
                {
                    workspaceDB.Nodes.Truncate();
                    workspaceDB.Complete();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up each path separately, so one failing path does not stop the others. foundNodes
        /// holds only the hits, in input order, and errorsOnNodePaths maps each miss or failure to
        /// a response code. A duplicate path keeps its first error. A record whose type is neither
        /// Directory nor File is skipped silently and appears in neither output. Errors from
        /// obtaining the unit of work are not caught.
        /// </summary>
        public void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<INodeInfo>();
            errorsOnNodePaths = new Dictionary<IPath, ResponseCode>();

            var workspaceDB = GetCorrectUnitOfWork(workspaceName);
            using (continuousDatabaseConnection == null ? workspaceDB : null)
            {
                foreach (IPath path in pPaths)
                {
                    try
                    {
                        var node = workspaceDB.Nodes.GetByPathKey(path.Key, workspaceName);
                        if (node == null)
                        {
                            if (!errorsOnNodePaths.ContainsKey(path))
                            {
                                errorsOnNodePaths.Add(path, ResponseCode.ArchiveUnknownFileNode);
                            }
                            continue;
                        }

                        if (node.GetNodeType() == NodeType.Directory)
                        {
                            foundNodes.Add(new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), node));
                        }
                        else if (node.GetNodeType() == NodeType.File)
                        {
                            foundNodes.Add(new ArchiveFileNode(new ArchiveRootNode(root.Path), node));
                        }
                    }
                    catch (SyncException ex)
                    {
                        if (!errorsOnNodePaths.ContainsKey(path))
                        {
                            errorsOnNodePaths.Add(path, ex.Code);
                        }
                    }
                    catch (Exception)
                    {
                        if (!errorsOnNodePaths.ContainsKey(path))
                        {
                            errorsOnNodePaths.Add(path, ResponseCode.General);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the immediate parent upward and returns the first ancestor stored as a
        /// directory, which is the deepest existing one. For "a\b\c.txt" it checks "a\b", then "a".
        /// The root, with an empty Relative, is never checked, so a path directly under the root
        /// returns false.
        /// </summary>
        public bool TryGetDeepestParentForPath(IPath pPath, out IDirectoryNode parentNode)
        {
            parentNode = null;

            if (pPath.Parent == null || pPath.Parent.Relative == "")
            {
                return false;
            }
            // Each step relies on Parent staying non-null until an entry with an empty Relative is
            // reached. Lookup errors from TryGetDirectoryNode propagate out of this loop.
            for (var p = pPath.Parent; p.Relative != ""; p = p.Parent)
            {
                if (TryGetDirectoryNode(p, out IDirectoryNode node))
                {
                    parentNode = node;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Suppressing finalization stops the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the flag on the first call and does nothing on later calls; it does not touch
        /// continuousDatabaseConnection, which only CloseContinuousDatabaseConnection disposes.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
        }

        ~Archive()
        {
            Dispose(false);
        }
    }


    /// <summary>
    /// Common base for the archive exceptions below, so callers can catch them as one type.
    /// </summary>
    [Serializable]
    public class ArchiveException : Exception
    {
        public ArchiveException(string message) : base(message)
        { 
        }

        public ArchiveException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown by RenameFile and RenameDirectory when the source record is missing; both catch it
    /// themselves and return false.
    /// </summary>
    [Serializable]
    public class ArchiveNodeNotFoundExceptions : ArchiveException
    {
        public ArchiveNodeNotFoundExceptions(string message) : base(message)
        {
        }

        public ArchiveNodeNotFoundExceptions(string message, Exception inner) : base(message, inner)
        { 
        }
    }

    [Serializable]
    public class ArchiveCacheAndDatabaseNotInSyncException : ArchiveException
    {
        public ArchiveCacheAndDatabaseNotInSyncException(string message) : base(message)
        {
        }

        public ArchiveCacheAndDatabaseNotInSyncException(string message, Exception inner) : base(message, inner)
        {
        }

    }

}
