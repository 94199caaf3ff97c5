/*
 * Presents a database node record as a file node, with times, hash and size read from and written
 * straight to that record, so changes land in it.
 */
using Sync.Node;
using SyncLib.DB.Models;

namespace Sync.Archive
{
    public class ArchiveFileNode : FileNode
    {
        public SyncLib.DB.Models.Node Node { get; set; }

        public ArchiveFileNode(ArchiveRootNode pRoot, SyncLib.DB.Models.Node pNode) : base(pRoot, pNode.Path)
        {
            Node = pNode;
        }

        public override int CreationTimeUtc
        {
            // A missing creation time reads as 0.
            get => Node.Ctime ?? 0;
            set => Node.Ctime = value;
        }

        public override int LastWriteTimeUtc
        {
            get => Node.Mtime;
            set => Node.Mtime = value;
        }

        public override string Hash
        {
            get => Node.Hash;
            set => Node.Hash = value;
        }

        public override long Size
        {
            // A missing size reads as 0, so it cannot be told apart from an empty file here.
            get => Node.Size ?? 0;
            set => Node.Size = value;
        }
    }
}
