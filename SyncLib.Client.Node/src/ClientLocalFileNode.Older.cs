/*
 * Client-side local file node whose read-only state is read from the node's file info and written
 * directly to the file at its absolute path through System.IO.File.
 */
using IO;
using System.IO;
using System.IO.Abstractions;
using Path = IO.Path;

namespace SyncLib.Client.Node
{
    public class ClientLocalFileNode : LocalFileNode
    {

        public ClientLocalFileNode(IRootNode pRoot) : base(pRoot) { }


        public ClientLocalFileNode(IRootNode pRoot, IFileInfo pInfo) : base(pRoot, pInfo) { }


        public ClientLocalFileNode(INodeInfo nodeInfo, IRootNode pRoot, IFileSystem fs) : base(nodeInfo, pRoot, fs) { }

        public override bool ReadOnly
        {
            get
            {
                // True whenever the ReadOnly bit is set, whatever other attribute flags are also
                // present.
                return Info.Attributes.HasFlag(FileAttributes.ReadOnly);
            }
            set
            {
                // Current attributes are read first so only the ReadOnly bit changes:
                // Archive|ReadOnly with value false becomes Archive, and other flags are kept.
                FileAttributes attributes = System.IO.File.GetAttributes(Path.Absolute);
                if (value)
                {
                    System.IO.File.SetAttributes(Path.Absolute, attributes | FileAttributes.ReadOnly);
                }
                else
                {
                    System.IO.File.SetAttributes(Path.Absolute, attributes & ~FileAttributes.ReadOnly);
                }
            }
        }
    }
}
