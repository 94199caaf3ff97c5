/*
 * Holds file and directory nodes for the local and remote sides, looked up by path, so that
 * handlers can read a node without asking a replica. Nodes are added singly or in ranges and
 * removed per path, and the removals return a bool. A null lookup result sends callers such as the
 * revert handlers back to the replica.
 */
using System.Collections.Generic;
using IO;
using IO.Path;

namespace SyncLib.Client.Syncing
{
    public interface ISyncNodeCache
    {
        #region Properties

        int Count { get; }

        #endregion

        #region Methods

        void AddLocal(INodeInfo node);
        void AddRemote(INodeInfo node);

        void AddLocalRange(IEnumerable<INodeInfo> nodes);
        void AddRemoteRange(IEnumerable<INodeInfo> nodes);

        IFileNode GetLocalFile(IPath path);
        IDirectoryNode GetLocalDirectory(IPath path);

        IFileNode GetRemoteFile(IPath path);
        IDirectoryNode GetRemoteDirectory(IPath path);

        bool RemoveFileNodesForPath(IPath pPath);
        bool RemoveDirectoryNodesForPath(IPath pPath);

        #endregion
    }
}
