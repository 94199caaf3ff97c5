/*
 * Flat, serializable snapshot of a node's path and flags, plus size, times and hash for files. The
 * copy constructor reads everything from a live node once, so later changes to that node are not
 * seen. Each of the three path setters runs Validate, so once any of them is set, none of the
 * three paths is null.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using IO;

namespace SyncLib
{
    public class JsonNodeInfo
    {
        private String _ParentPath;
        private String _Path;
        private String _RelativePath;
        /// <summary>
        /// Kept out of serialization that honors IgnoreDataMember, so a deserialized snapshot comes
        /// back with a null Root.
        /// </summary>
        [IgnoreDataMember]
        public IRootNode Root
            {
            get;
            set;
            }
        public NodeType Type
            {
            get;
            set;
            }
        public JsonNodeInfo()
            { }
        public JsonNodeInfo(INodeInfo pNode)
            {
            // A null node leaves every property at its default.
            if (pNode != null)
                {
                this.Root = pNode.Root;
                this.Type = pNode.Type;
                InitVirtualProperties(pNode);
                }
            }
        public JsonNodeInfo(IRootNode pRoot, NodeType pType)
            {
            if (pRoot != null)
                {
                this.Root = pRoot;
                this.Type = pType;
                }
            }
        private void InitVirtualProperties(INodeInfo pNode)
            {
            this.Hidden = pNode.Hidden;
            this.Path = pNode.Path.Absolute;
            this.ReadOnly = pNode.ReadOnly;
            this.RelativePath = pNode.Path.Relative;
            // File-only fields are filled only for File nodes; for folders, Size and both times
            // stay 0 and Hash stays null.
            if (pNode.Type == NodeType.File)
                {
                this.CreationTimeUtc = (pNode as IFileNode).CreationTimeUtc;
                this.LastWriteTimeUtc = (pNode as IFileNode).LastWriteTimeUtc;
                this.Hash = (pNode as IFileNode).Hash;
                this.Size = (pNode as IFileNode).Size;
                }
            }
        public string ParentPath
            {
            get => this._ParentPath;
            set
                {
                this._ParentPath = value;
                this.Validate();
                }
            }
        public bool Hidden
            { get; set; }
        public string Path
            {
            get => this._Path;
            set
                {
                this._Path = value;
                this.Validate();
                }
            }
        public bool ReadOnly
            { get; set; }
        public string RelativePath
            {
            get => this._RelativePath;
            set
                {
                this._RelativePath = value;
                this.Validate();
                }
            }
        public Int32 CreationTimeUtc
            { get; set; }
        public Int32 LastWriteTimeUtc
            { get; set; }
        public string Hash
            { get; set; }
        public Int64 Size
            { get; set; }

        /// <summary>
        /// Replaces each null path with an empty string. Each assignment here re-enters Validate,
        /// which stops once all three are non-null, so assigning null to Path stores "".
        /// </summary>
        public void Validate()
            {
            if (this.ParentPath == null) { this.ParentPath = ""; }
            if (this.Path == null) { this.Path = ""; }
            if (this.RelativePath == null) { this.RelativePath = ""; }
            }
        /// <inheritdoc />
        public override string ToString()
            {
            // Example: a file at docs/a.txt prints as [File][docs/a.txt].
            return $"[{this.Type.ToString()}][{this.RelativePath}]";
            }
        }
    }
