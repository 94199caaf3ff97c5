/*
 * Creates the local directory for a directory node received from another replica, reusing it if it
 * already exists. It then wraps the result in a local node under the replica root and passes that
 * node to UpdateNode.
 */
using IO;
using Messaging.Enum;
using Sync.Node;
using System.IO;
using System.IO.Abstractions;
using Ignores;
using Logging;
using Messaging;
using Sync.Utilities;
using Sync.Messaging.Enum;
using DB;

namespace Sync.Replica
{
    public class AddDirectory : BaseFileAction
    {
        public AddDirectory(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory) { }

        public void Execute(IDirectoryNode pNode)
        {

            try
            {
                // A DirectoryNotFoundException from the parent lookup is reported to the sync
                // layer as FileNotFound.
                FileSystem.Directory.GetParent(pNode.Path.Absolute);
            }
            catch (DirectoryNotFoundException)
            {
                throw new SyncException(ResponseCode.FileNotFound, "");
            }

            // An existing directory is reused rather than treated as an error, so adding it twice
            // succeeds; CreateDirectory also creates any missing ancestors.
            var mDirectoryInfo = FileSystem.Directory.Exists(pNode.Path.Absolute) ?
                     FileSystem.DirectoryInfo.FromDirectoryName(pNode.Path.Absolute)
                    : FileSystem.Directory.CreateDirectory(pNode.Path.Absolute);

            var node = new LocalDirectoryNode(new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), mDirectoryInfo);
            UpdateNode(node, pNode);
        }
    }
}
