/*
 * File node for the remote side, holding size, times, flags and hash as plain in-memory values.
 * The copying constructors take every field from a live file node or from a JSON snapshot. The
 * parameterless one gives an empty node under a new RemoteRootNode with an empty root path.
 */
using System;
using Newtonsoft.Json;
using IO;
using IO.Path;

namespace SyncLib
{
    public class RemoteFileNode : FileNode, IRemoteFileNode
        {
        public RemoteFileNode() : base(new RemoteRootNode(), "")
            {
            }
        public RemoteFileNode(IFileNode pNode) : base(new RemoteRootNode(), pNode.Path.Relative)
            {
            if (pNode != null)
                {
                // The path is rebuilt from the source's absolute path against the empty remote
                // root, not kept relative to the source's own root.
                this.SetPathFromAbsolutePath(this.Root.Path, pNode.Path.Absolute);
                this.Size = pNode.Size;
                this.CreationTimeUtc = pNode.CreationTimeUtc;
                this.LastWriteTimeUtc = pNode.LastWriteTimeUtc;
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                this.Hash = pNode.Hash;
                }
            }

        public RemoteFileNode(IRootNode pRoot, JsonNodeInfo pNode) : base(pRoot, pNode.RelativePath)
            {
            if (pNode != null)
                {
                this.SetPathFromRelativePath(this.Root.Path, pNode.RelativePath);
                this.Size = pNode.Size;
                this.CreationTimeUtc = pNode.CreationTimeUtc;
                this.LastWriteTimeUtc = pNode.LastWriteTimeUtc;
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                this.Hash = pNode.Hash;
                }
            }
        /// <summary>
        /// The given path object replaces the one the base constructor built from the snapshot's
        /// relative path.
        /// </summary>
        public RemoteFileNode(IRootNode pRoot, JsonNodeInfo pNode, IPath path) : base(pRoot, pNode.RelativePath)
            {
            if (pNode != null)
                {
                this.Path = path;
                this.Size = pNode.Size;
                this.CreationTimeUtc = pNode.CreationTimeUtc;
                this.LastWriteTimeUtc = pNode.LastWriteTimeUtc;
                this.ReadOnly = pNode.ReadOnly;
                this.Hidden = pNode.Hidden;
                this.Hash = pNode.Hash;
                }
            }
        /// <summary>
        /// Setting these changes only this object; nothing is written to disk or to a record.
        /// </summary>
        public override Int64 Size
            { get; set; }
        public override Int32 CreationTimeUtc
            { get; set; }
        public override Int32 LastWriteTimeUtc
            { get; set; }
        public override bool ReadOnly
            { get; set; }
        public override bool Hidden
            { get; set; }
        public override string Hash
            { get; set; }
        }
    }
