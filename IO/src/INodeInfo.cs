/*
 * Defines the node kinds and the shared node contract: a path, its owning root, its type and
 * equality members.
 */
using IO.Path;

namespace IO
{
    public enum NodeType
    {
        Directory, File
    }

    public interface INodeInfo
    {
        IPath Path { get; set; }
        IRootNode Root { get; set; }
        NodeType Type { get; set; }

        bool Equals(INodeInfo p);

        bool Equals(object obj);

        
        int GetHashCode();
    }
}
