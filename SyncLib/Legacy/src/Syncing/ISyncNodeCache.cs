/*
 * Holds nodes from both sides of a sync, added one at a time or by range. It returns them as typed
 * file or directory nodes per path and side, and Count gives its size.
 */
using Messaging.Enum;
using SyncLib.Messaging.Objects;
using DornevioLibrsync.DornevioFile;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.Node;
using SyncLib.Problems;
using IO.Path;
using System.Collections.Generic;
using IO;

namespace SyncLib.Syncing
{
    public interface ISyncNodeCache
    {
        int Count { get; }
        void AddLocal(INodeInfo node);
        void AddRemote(INodeInfo node);

        void AddLocalRange(IEnumerable<INodeInfo> nodes);
        void AddRemoteRange(IEnumerable<INodeInfo> nodes);

        IFileNode GetLocalFile(IPath path);
        IDirectoryNode GetLocalDirectory(IPath path);
        IFileNode GetRemoteFile(IPath path);
        IDirectoryNode GetRemoteDirectory(IPath path);
    }
}
