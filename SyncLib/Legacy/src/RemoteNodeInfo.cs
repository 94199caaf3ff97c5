/*
 * Node of either type with in-memory flags, used for remote entries.
 */
using System;
using Newtonsoft.Json;
using IO;
using IO.Path;

namespace SyncLib
{
    public class RemoteNodeInfo : NodeInfo, INodeInfo
    {

        public override Boolean Hidden
            { get; set; }
        public override bool ReadOnly
            { get; set; }

        public RemoteNodeInfo()
            { }
        /// <summary>
        /// Keeps the source's root and rebuilds the path from its absolute path; a null source
        /// leaves every field at its default.
        /// </summary>
        public RemoteNodeInfo(INodeInfo pNode)
            {
            if (pNode != null)
                {
                this.Root = pNode.Root;
                this.Type = pNode.Type;
                this.Hidden = pNode.Hidden;
                this.ReadOnly = pNode.ReadOnly;
                this.SetPathFromAbsolutePath(this.Root.Path, pNode.Path.Absolute);
                }
            }
        /// <summary>
        /// The empty relative path makes this node stand for the root itself.
        /// </summary>
        public RemoteNodeInfo(RootNode pRoot, NodeType pType) : base(pRoot, "", pType)
            {
            }
        }
}
