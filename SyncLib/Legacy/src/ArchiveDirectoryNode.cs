/*
 * Presents a database Node record as a directory in the sync tree. The path is taken from the
 * record at construction, and Hidden and ReadOnly read and write the record's nullable fields,
 * with null read as false.
 */
using IO;
using SyncLib.DB.Models;

namespace SyncLib
{
    public class ArchiveDirectoryNode : DirectoryNode
    {
        public override bool Hidden
            {
            get => this.Node.Hidden ?? false;
            set => this.Node.Hidden = value;
            }
        public Node Node
            {
            get;
            private set;
            }

        public override bool ReadOnly
            {
            get => this.Node.ReadOnly ?? false;
            set => this.Node.ReadOnly = value;
            }
        public ArchiveDirectoryNode(ArchiveRootNode pRoot, Node pNode) : base(pRoot, pNode.Path)
            {
            this.Node = pNode;
            }
        }
    }
