/*
 * Presents a database Node record as a file in the sync tree, so archived metadata can be compared
 * like any other file node. Each metadata property passes straight through to the record's fields.
 * Unset (null) fields read as false or 0, and setters change only the record, not any file on
 * disk.
 */
using IO;
using SyncLib.DB.Models;

namespace SyncLib
{
    public class ArchiveFileNode : FileNode
    {
        public override int CreationTimeUtc
            {
            get => this.Node.Ctime ?? 0;
            set => this.Node.Ctime = value;
            }
        public override bool Hidden
            {
            get => this.Node.Hidden ?? false;
            set => this.Node.Hidden = value;
            }
        public override int LastWriteTimeUtc
            {
            get => this.Node.Mtime ?? 0;
            set => this.Node.Mtime = value;
            }
        public Node Node
            {
            get;
            private set;
            }

        public override string Hash
            {
            // The hash is passed through as is, so a record without one yields null, which
            // FileNode.Equals treats as matching any hash.
            get => this.Node.Hash;
            set => this.Node.Hash = value;
            }

        public override bool ReadOnly
            {
            get => this.Node.ReadOnly ?? false;
            set => this.Node.ReadOnly = value;
            }
        public override long Size
            {
            get => this.Node.Size ?? 0;
            set => this.Node.Size = value;
            }
        public ArchiveFileNode(ArchiveRootNode pRoot, Node pNode) : base(pRoot, pNode.Path)
            {
            this.Node = pNode;
            }
        }
    }
