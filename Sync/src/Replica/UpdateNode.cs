/*
 * Rebuilds a node from the disk at the given node's path: a file node through the container, or a
 * directory node otherwise. It then passes that node with the given one to the base UpdateNode
 * overload. If the path no longer exists, FILE_NOT_FOUND is thrown instead.
 */
namespace Sync.Replica
{
    using System.IO.Abstractions;
    using IO;
    using global::Messaging;
    using global::Messaging.Enum;
    using Node;
    using Unity;
    using Unity.Resolution;
    using Utilities;

    public class UpdateNode : BaseFileAction
    {
        public UpdateNode(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public void Execute(INodeInfo pNode)
        {
            INodeInfo localNode;

            if (pNode.Type == NodeType.File)
            {
                localNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                    new ResolverOverride[]
                    {
                        new DependencyOverride(typeof (IRootNode),
                            new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))),
                        new DependencyOverride(typeof (IFileInfo), FileSystem.FileInfo.FromFileName(pNode.Path.Absolute))
                    });
            }
            else
            {
                // Every type other than File takes this branch, and the directory info comes from
                // a new real FileSystem rather than the injected one.
                localNode = new LocalDirectoryNode(new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)),
                    new FileSystem().DirectoryInfo.FromDirectoryName(pNode.Path.Absolute));
            }

            // The existence check runs after the local node is built, so that node is discarded
            // when the path is gone.
            if (localNode == null || !NodeExists(pNode))
            {
                throw new SyncException(ResponseCode.FILE_NOT_FOUND, "");
            }

            UpdateNode(localNode, pNode);
        }
    }
}
