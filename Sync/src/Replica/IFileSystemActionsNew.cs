using IO;
using IO.Path;
using Sync.Node;
using System.Collections.Generic;
using System.IO.Abstractions;

using IPath = IO.Path.IPath;
namespace Sync.Replica
{
    /// <summary>
    /// Provides methods for accessing data over IReplica components.
    /// </summary>
    public interface IFileSystemActionsNew
    {
        /// <summary>
        /// File system abstraction, so that an in-memory file system can be swapped in for tests.
        /// </summary>
        IFileSystem Filesystem { get; }

        /// <summary>
        /// Trys to get a node from the root directory of a replica
        /// </summary>
        bool TryGetNode(IPath path, out INodeInfo node);

        /// <summary>
        /// Checks if a replica contains a path
        /// </summary>
        bool NodeExists(IPath path);

        /// <summary>
        /// Checks if a replica contains a given node
        /// </summary>
        bool NodeExists(INodeInfo pNode);

        /// <summary>
        /// Gets all child nodes of a given directory.
        /// </summary>
        /// <param name="path">the directory to search in</param>
        List<INodeInfo> GetChildNodes(IPath path);

        /// <summary>
        /// Gets all child node events of a givenNodeevent
        /// </summary>
        List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent);
    }
}
