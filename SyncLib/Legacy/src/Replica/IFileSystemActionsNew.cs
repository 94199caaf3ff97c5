/*
 * Declares a smaller set of file system queries: node lookup, existence checks and child listing.
 * It also exposes the underlying System.IO.Abstractions IFileSystem.
 */
using IO.Path;
using DornevioLibrsync.DornevioFile;
using System.Collections.Generic;
using System.IO.Abstractions;
using IO;
using SyncLib.Node;

namespace SyncLib.Replica
{
    public interface IFileSystemActionsNew
    {
        IFileSystem Filesystem { get; }

        bool TryGetNode(IPath path, out INodeInfo node);
        bool NodeExists(IPath path);

        bool NodeExists(INodeInfo pNode);

        List<INodeInfo> GetChildNodes(IPath path);

        List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent);
    }
}
