// Written from their users (012 node classes, 027 LocalReplica, 065 ReplicaManager): which side of a sync a node
// or root belongs to. No members beyond those of the IO node interfaces are called.
namespace Sync.Node
{
    public interface ILocalRootNode : IO.IRootNode
    {
    }

    public interface IRemoteRootNode : IO.IRootNode
    {
    }

    public interface ILocalDirectoryNode : IO.IDirectoryNode
    {
    }

    public interface IRemoteDirectoryNode : IO.IDirectoryNode
    {
    }

    public interface IRemoteFileNode : IO.IFileNode
    {
    }
}
