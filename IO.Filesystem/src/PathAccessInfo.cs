/*
 * Pairs a path with a read-only flag, and neither can change after construction. ToString renders
 * both values, for example [abs][ReadOnly: True].
 */
using IO.Path;

namespace IO.Filesystem
{
    public class PathAccessInfo
    {
        public IPath Path { get; }
        public bool IsReadOnly { get; }

        public PathAccessInfo(IPath pPath, bool pIsReadOnly)
        {
            Path = pPath;
            IsReadOnly = pIsReadOnly;
        }

        public override string ToString()
        {
            return "[" + Path.Absolute + "][ReadOnly: " + IsReadOnly + "]";
        }
    }
}
