/*
 * Base for directory nodes: it fixes the node type to Folder and builds the path either from a
 * path relative to the root or from a file-system entry's full path.
 */
using System;
using System.IO.Abstractions;
using Newtonsoft.Json;
using IO;
using SyncLib.DB;

namespace SyncLib
{
    public abstract class DirectoryNode : NodeInfo, IDirectoryNode
    {
        protected DirectoryNode(IRootNode pRoot, String pRelativePath) : base(pRoot, pRelativePath, NodeType.Folder)
            { }
        protected DirectoryNode(IRootNode pRoot, IFileSystemInfo pPathInfo) : base(pRoot, pPathInfo, NodeType.Folder)
            { }
        }
    }
