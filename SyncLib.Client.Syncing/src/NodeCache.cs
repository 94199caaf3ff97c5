/*
 * Caches sync nodes in four tables keyed by path key, split by side (local or remote) and by kind
 * (file or directory). Add routes by side to AddLocal or AddRemote, which pick the table from the
 * node's Type. A JsonNodeInfo is first wrapped in a RemoteFileNode or RemoteDirectoryNode built
 * with the root node. Each add and lookup locks the one table it touches, and the Get methods
 * return null for keys never added.
 */
using System.Collections.Generic;
using IO;
using IO.Path;
using Sync.Node;

namespace SyncLib.Client.Syncing
{
    public class NodeCache
    {
        #region Subtypes

        /// <summary>
        /// Selects which pair of tables Add writes to; a value that is neither Local nor Remote
        /// matches no case, so nothing is added.
        /// </summary>
        public enum NodeLocation
        {
            Local = 0,
            Remote
        }

        #endregion

        /// <summary>
        /// Root node handed to every RemoteFileNode or RemoteDirectoryNode that wraps a
        /// JsonNodeInfo, on both sides.
        /// </summary>
        private readonly IRootNode root;

        /// <summary>
        /// Keyed by IPath.Key, so two paths with the same key share one entry and a later add
        /// replaces the earlier node.
        /// </summary>
        private readonly Dictionary<string, IFileNode> _LocalFileNodes
            = new Dictionary<string, IFileNode>();

        private readonly Dictionary<string, IDirectoryNode> _LocalDirectoryNodes
            = new Dictionary<string, IDirectoryNode>();

        private readonly Dictionary<string, IFileNode> _RemoteFileNodes
            = new Dictionary<string, IFileNode>();

        private readonly Dictionary<string, IDirectoryNode> _RemoteDirectoryNodes
            = new Dictionary<string, IDirectoryNode>();

        public NodeCache( IRootNode root )
        {
            this.root = root;
        }

        /// <summary>
        /// Sums entries across all four tables, so a path cached on both sides, or as both file and
        /// directory, counts more than once; for example one path in both local and remote file
        /// tables adds 2.
        /// </summary>
        public int Count
        {
            get
            {
                return this._LocalFileNodes.Count + this._LocalDirectoryNodes.Count + this._RemoteFileNodes.Count + this._RemoteDirectoryNodes.Count;
            }
        }

        public void Add( IPath pPath, INodeInfo pNode, NodeLocation location)
        {
            switch (location)
            {
                case NodeLocation.Local:
                    AddLocal(pPath, pNode);
                break;

                case NodeLocation.Remote:
                    AddRemote(pPath, pNode);
                break;
            }
        }

        public void AddLocal( IPath pPath, INodeInfo pNode )
        {
            // A node whose Type is neither File nor Directory matches neither branch and is not
            // stored.
            if( pNode.Type == NodeType.File )
            {
                IFileNode lFileNode = null;

                if( pNode is IFileNode )
                {
                    lFileNode = pNode as IFileNode;
                }

                // Checked after the IFileNode test, so a node that is both an IFileNode and a
                // JsonNodeInfo is stored as the new wrapper rather than as itself. A File node
                // that is neither leaves lFileNode null, and that null is stored under the key.
                if( pNode is JsonNodeInfo )
                {
                    lFileNode = new RemoteFileNode( root, pNode as JsonNodeInfo, false );
                }

                lock( this._LocalFileNodes )
                {
                    // The lock covers both the key check and the write, so two threads adding the
                    // same key cannot both reach Add and throw on the duplicate; an existing key
                    // is overwritten.
                    if( !this._LocalFileNodes.ContainsKey( pPath.Key ) )
                    {
                        this._LocalFileNodes.Add( pPath.Key, lFileNode );
                    }
                    else
                    {
                        this._LocalFileNodes[pPath.Key] = lFileNode;
                    }
                }
            }

            if( pNode.Type == NodeType.Directory )
            {
                IDirectoryNode lDirectoryNode = null;
                if( pNode is IDirectoryNode )
                {
                    lDirectoryNode = pNode as IDirectoryNode;
                }

                if( pNode is JsonNodeInfo )
                {
                    lDirectoryNode = new RemoteDirectoryNode( root, pNode as JsonNodeInfo );
                }

                lock( this._LocalDirectoryNodes )
                {
                    if( !this._LocalDirectoryNodes.ContainsKey( pPath.Key ) )
                    {
                        this._LocalDirectoryNodes.Add( pPath.Key, lDirectoryNode );
                    }
                    else
                    {
                        this._LocalDirectoryNodes[pPath.Key] = lDirectoryNode;
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as AddLocal, but writing to the remote tables; JsonNodeInfo input is wrapped
        /// the same way.
        /// </summary>
        public void AddRemote( IPath pPath, INodeInfo pNode )
        {
            if( pNode.Type == NodeType.File )
            {
                IFileNode lFileNode = null;

                if( pNode is IFileNode )
                {
                    lFileNode = pNode as IFileNode;
                }

                if( pNode is JsonNodeInfo )
                {
                    lFileNode = new RemoteFileNode( root, pNode as JsonNodeInfo, false );
                }

                lock( this._RemoteFileNodes )
                {
                    if( !this._RemoteFileNodes.ContainsKey( pPath.Key ) )
                    {
                        this._RemoteFileNodes.Add( pPath.Key, lFileNode );
                    }
                    else
                    {
                        this._RemoteFileNodes[pPath.Key] = lFileNode;
                    }
                }
            }

            if( pNode.Type == NodeType.Directory )
            {
                IDirectoryNode lDirectoryNode = null;
                if( pNode is IDirectoryNode )
                {
                    lDirectoryNode = pNode as IDirectoryNode;
                }

                if( pNode is JsonNodeInfo )
                {
                    lDirectoryNode = new RemoteDirectoryNode( root, pNode as JsonNodeInfo );
                }

                lock( this._RemoteDirectoryNodes )
                {
                    if( !this._RemoteDirectoryNodes.ContainsKey( pPath.Key ) )
                    {
                        this._RemoteDirectoryNodes.Add( pPath.Key, lDirectoryNode );
                    }
                    else
                    {
                        this._RemoteDirectoryNodes[pPath.Key] = lDirectoryNode;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null both when the key is absent and when a null node was stored for it, so
        /// callers cannot tell the two apart. The lock is held only for the lookup, not while the
        /// caller uses the returned node.
        /// </summary>
        public IFileNode GetLocalFile( IPath path )
        {
            lock( this._LocalFileNodes )
            {
                if( this._LocalFileNodes.ContainsKey( path.Key ) )
                {
                    return this._LocalFileNodes[path.Key];
                }
            }

            return null;
        }

        public IDirectoryNode GetLocalDirectory( IPath path )
        {
            lock( this._LocalDirectoryNodes )
            {
                if( this._LocalDirectoryNodes.ContainsKey( path.Key ) )
                {
                    return this._LocalDirectoryNodes[path.Key];
                }
            }

            return null;
        }

        public IFileNode GetRemoteFile( IPath path )
        {
            lock( this._RemoteFileNodes )
            {
                if( this._RemoteFileNodes.ContainsKey( path.Key ) )
                {
                    return this._RemoteFileNodes[path.Key];
                }
            }

            return null;
        }

        /// <summary>
        /// Directory lookups go only to the remote directory table; a path cached as a remote file
        /// is not found here.
        /// </summary>
        public IDirectoryNode GetRemoteDirectory( IPath path )
        {
            lock( this._RemoteDirectoryNodes )
            {
                if( this._RemoteDirectoryNodes.ContainsKey( path.Key ) )
                {
                    return this._RemoteDirectoryNodes[path.Key];
                }
            }

            return null;
        }
    }
}
