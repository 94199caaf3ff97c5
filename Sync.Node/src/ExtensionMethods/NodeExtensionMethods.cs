/*
 * Converts between the JSON wire form of a node and node objects. Incoming JsonNodeInfo records
 * are turned into remote file or directory nodes bound to a given root. Outgoing nodes are
 * flattened to JsonNodeInfo with their relative path. Each converter checks the node type first
 * and returns null when it does not match.
 */
using Sync.Node;
using System;
using System.IO.Abstractions;
using System.Text.Json;

namespace Sync.Node.ExtensionMethods
{
    public static class NodeExtensionMethods
    {
        /// <summary>
        /// Chooses the node class from Type; any type other than File or Directory yields null, so
        /// callers must check the result.
        /// </summary>
        public static IO.INodeInfo ToNodeInfo( this JsonNodeInfo nodeInfo,  IO.IRootNode rootNode)
        {
            if(nodeInfo.Type == IO.NodeType.File)
                return new RemoteFileNode(rootNode, nodeInfo);

            if(nodeInfo.Type == IO.NodeType.Directory)
                return new RemoteDirectoryNode(rootNode, nodeInfo);

            return null;
        }

        /// <summary>
        /// Hash is copied only when preserveHash is true, otherwise the remote file node gets an
        /// empty hash.
        /// </summary>
        public static IO.IFileNode ToFileNode( this JsonNodeInfo nodeInfo,  IO.IRootNode rootNode, bool preserveHash = false)
        {
            if(nodeInfo.Type != IO.NodeType.File)
                return null;

            return new RemoteFileNode(rootNode, nodeInfo, preserveHash);
        }

        public static IO.IDirectoryNode ToDirectoryNode(this JsonNodeInfo nodeInfo, IO.IRootNode rootNode)
        {
            if(nodeInfo.Type != IO.NodeType.Directory)
                return null;

            return new RemoteDirectoryNode(rootNode, nodeInfo);
        }

        /// <summary>
        /// Directories keep zero times and size, because only file nodes expose them.
        /// </summary>
        public static JsonNodeInfo ToJsonNodeInfo(this IO.INodeInfo node)
        {
            int creationTimeUtc = 0;
            int lastWriteTimeUtc = 0;
            long size = 0;
            
            if(node is IO.IFileNode fileNode)
            {
                creationTimeUtc = fileNode.CreationTimeUtc;
                lastWriteTimeUtc = fileNode.LastWriteTimeUtc;
                size = fileNode.Size;
            } 

            // Hash is always sent empty, whatever the source node holds; the int timestamps widen
            // to the long JSON fields.
            return new JsonNodeInfo {
                Path = node.Path.Relative,
                Ctime = creationTimeUtc,
                Mtime = lastWriteTimeUtc,
                Hash =  string.Empty,
                Size = size,
                Type = node.Type
            };
        }
    }
}
