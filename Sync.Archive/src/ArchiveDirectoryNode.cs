/*
 * Presents a database node record as a directory node whose path comes from that record, which it
 * keeps.
 */
using Sync.Node;
using SyncLib.DB.Models;

namespace Sync.Archive
{
    public class ArchiveDirectoryNode : DirectoryNode
    {
        public SyncLib.DB.Models.Node Node { get; set; }

        public ArchiveDirectoryNode(ArchiveRootNode pRoot, SyncLib.DB.Models.Node pNode) : base(pRoot, pNode.Path)
        {
            Node = pNode;
        }
    }
}
