/*
 * Directory node for the remote side whose flags are plain in-memory values. It is built from
 * another directory node, from a JSON snapshot with a given root, or from a snapshot plus a ready
 * path object. In the last case that path object replaces the one the base constructor built.
 */
using System;
using Newtonsoft.Json;
using IO;
using IO.Path;


namespace SyncLib
{
    public class RemoteDirectoryNode : DirectoryNode, IRemoteDirectoryNode
        {
        /// <summary>
        /// A null pNode, as given when deserializing, starts from an empty relative path.
        /// </summary>
        [JsonConstructor]
        public RemoteDirectoryNode(IDirectoryNode pNode) : base(new RemoteRootNode(), pNode?.Path.Relative ?? "")
            {
            if (pNode != null)
                {
                // The root here is a new RemoteRootNode with an empty path, so the path is rebuilt
                // from the source's absolute path against that empty root.
                this.SetPathFromAbsolutePath(this.Root.Path, pNode.Path.Absolute);
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                ReadOnly = pNode.ReadOnly;
                Hidden = pNode.Hidden;
                }
            }

        public RemoteDirectoryNode(IRootNode pRoot, JsonNodeInfo pNode) : base(pRoot, pNode.RelativePath)
            {
            if (pNode != null)
                {
                // Rebuilds the path from the snapshot's relative path against the root passed in.
                this.SetPathFromRelativePath(this.Root.Path, pNode.RelativePath);
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                ReadOnly = pNode.ReadOnly;
                Hidden = pNode.Hidden;
                }
            }
        public RemoteDirectoryNode(IRootNode pRoot, JsonNodeInfo pNode, IPath path) : base(pRoot, pNode.RelativePath)
            {
            if (pNode != null)
                {
                this.Path = path;
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                ReadOnly = pNode.ReadOnly;
                Hidden = pNode.Hidden;
                }

            }
        public RemoteDirectoryNode() : base(new RemoteRootNode(), "")
            {
            }
        public override Boolean ReadOnly { get; set; }
        public override Boolean Hidden { get; set; }
        }
}
