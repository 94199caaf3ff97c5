/*
 * Passes the root path to the base root node and adds nothing else.
 */
using Sync.Node;

namespace Sync.Archive
{
    public class ArchiveRootNode : RootNode
    {
        public ArchiveRootNode(string pRootPath) : base(pRootPath) { }
    }
}
