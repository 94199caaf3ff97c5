/*
 * File node adding int timestamps, a hash string and a long size.
 */
namespace IO
{
    public interface IFileNode : INodeInfo
    {
        int CreationTimeUtc { get; set; }
        int LastWriteTimeUtc { get; set; }
        string Hash { get; set; }
        long Size { get; set; }

        bool Equals(IFileNode p);
    }
}
