/*
 * Holds node objects in memory, keyed by path, so they need not be rebuilt from node info. Four
 * separate maps split local from remote and files from directories, so one path can be cached on
 * several sides at once. Add methods route a node by its Type, wrapping JsonNodeInfo input in a
 * node built against the shared root. Lookups return null on a miss, and removal clears a path
 * from both local and remote maps of one kind.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IO;
using IO.Path;
using Sync.Node;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// This class is purely intended as a performance optimization, to reduce file system disk accesses.
    /// It holds ready made local and remote file and directory node instances in memory, keyed by path,
    /// so that code which requires a node instance does not have to create it again from the json node info.
    /// </summary>
    public class SyncNodeCache : ISyncNodeCache
    {
        private IRootNode root;

        /// <summary>
        /// All four maps use IPath.Key as the key, so two paths with the same Key share an entry.
        /// </summary>
        private ConcurrentDictionary<string, IFileNode> localFileNodes = new ConcurrentDictionary<string, IFileNode>();

        private ConcurrentDictionary<string, IDirectoryNode> localDirectoryNodes = new ConcurrentDictionary<string, IDirectoryNode>();

        private ConcurrentDictionary<string, IFileNode> remoteFileNodes = new ConcurrentDictionary<string, IFileNode>();

        private ConcurrentDictionary<string, IDirectoryNode> remoteDirectoryNodes = new ConcurrentDictionary<string, IDirectoryNode>();

        public SyncNodeCache( IRootNode root )
        {
            this.root = root;
        }

        /// <summary>
        /// Sums all four maps, so a path held both locally and remotely, or as file and directory,
        /// counts more than once.
        /// </summary>
        public int Count
        {
            get
            {
                return localFileNodes.Count + localDirectoryNodes.Count + remoteFileNodes.Count + remoteDirectoryNodes.Count;
            }
        }

        /// <summary>
        /// Node types other than File and Directory are ignored; adding a path already present
        /// replaces its entry, so the last add wins.
        /// </summary>
        public void AddLocal(INodeInfo node)
        {
            if (node.Type == NodeType.File)
            {
                IFileNode fileNode = null;
                if (node is IFileNode)
                {
                    fileNode = node as IFileNode;
                }

                // Checked after the IFileNode test, so a node that is both is wrapped rather than
                // stored as is; if it is neither, null is stored and a later lookup returns null
                // as for a missing path.
                if (node is JsonNodeInfo)
                {
                    // Local JSON nodes are wrapped in the same RemoteFileNode type used on the
                    // remote side, with the same arguments.
                    fileNode = new RemoteFileNode(root, node as JsonNodeInfo, false);
                }

                localFileNodes.AddOrUpdate(node.Path.Key, fileNode, (key, oldValue) => fileNode);
            }

            if (node.Type == NodeType.Directory)
            {
                IDirectoryNode directoryNode = null;
                if (node is IDirectoryNode)
                {
                    directoryNode = node as IDirectoryNode;
                }

                if (node is JsonNodeInfo)
                {
                    directoryNode = new RemoteDirectoryNode(root, node as JsonNodeInfo);
                }

                localDirectoryNodes.AddOrUpdate(node.Path.Key, directoryNode, (key, oldValue) => directoryNode);
            }
        }

        /// <summary>
        /// Mirrors AddLocal step for step but writes to the remote maps, so the same node info
        /// gives the same wrapper type on either side.
        /// </summary>
        public void AddRemote(INodeInfo node)
        {
            if (node.Type == NodeType.File)
            {
                IFileNode fileNode = null;
                if (node is IFileNode)
                {
                    fileNode = node as IFileNode;
                }

                if (node is JsonNodeInfo)
                {
                    fileNode = new RemoteFileNode(root, node as JsonNodeInfo, false);
                }

                remoteFileNodes.AddOrUpdate(node.Path.Key, fileNode, (key, oldValue) => fileNode);
            }

            if (node.Type == NodeType.Directory)
            {
                IDirectoryNode directoryNode = null;
                if (node is IDirectoryNode)
                {
                    directoryNode = node as IDirectoryNode;
                }

                if (node is JsonNodeInfo)
                {
                    directoryNode = new RemoteDirectoryNode(root, node as JsonNodeInfo);
                }

                remoteDirectoryNodes.AddOrUpdate(node.Path.Key, directoryNode, (key, oldValue) => directoryNode);
            }
        }

        /// <summary>
        /// Adds one node at a time; the batch is not atomic, and a later node with the same path
        /// Key replaces an earlier one.
        /// </summary>
        public void AddLocalRange(IEnumerable<INodeInfo> nodes)
        {
            foreach (var node in nodes)
            {
                AddLocal(node);
            }
        }

        public void AddRemoteRange(IEnumerable<INodeInfo> nodes)
        {
            foreach (var node in nodes)
            {
                AddRemote(node);
            }
        }

        public IFileNode GetLocalFile( IPath path )
        {
            IFileNode node;

            // On a miss TryGetValue leaves node at its default, so the method returns null instead
            // of throwing.
            localFileNodes.TryGetValue(path.Key, out node);

            return node;
        }

        public IDirectoryNode GetLocalDirectory( IPath path )
        {
            IDirectoryNode node;

            localDirectoryNodes.TryGetValue(path.Key, out node);

            return node;
        }

        public IFileNode GetRemoteFile( IPath path )
        {
            IFileNode node;

            remoteFileNodes.TryGetValue(path.Key, out node);

            return node;
        }

        public IDirectoryNode GetRemoteDirectory( IPath path )
        {
            IDirectoryNode node;

            remoteDirectoryNodes.TryGetValue(path.Key, out node);

            return node;
        }

        public bool RemoveFileNodesForPath(IPath pPath)
        {
            IFileNode temp;

            // Both removals run before the results are combined, so the remote entry is removed
            // even when the local one existed.
            var local = this.localFileNodes.TryRemove(pPath.Key, out temp);
            var remote = this.remoteFileNodes.TryRemove(pPath.Key, out temp);

            // True when the path was removed from at least one side; false when neither map held
            // it.
            return local || remote;
        }

        public bool RemoveDirectoryNodesForPath(IPath pPath)
        {
            IDirectoryNode temp;

            var local = this.localDirectoryNodes.TryRemove(pPath.Key, out temp);
            var remote = this.remoteDirectoryNodes.TryRemove(pPath.Key, out temp);

            return local || remote;
        }
    }
}
