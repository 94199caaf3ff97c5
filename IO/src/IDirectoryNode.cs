namespace IO
{
    /// <summary>
    /// Directory node, the counterpart of IFileNode (Sync.Node.DirectoryNode implements it).
    /// </summary>
    public interface IDirectoryNode : INodeInfo
    {
    }
}
