/*
 * Common base of every node: it holds the root, the node type and a path object built from the
 * root path plus either a relative or an absolute path. Subclasses supply Hidden and ReadOnly,
 * which may live in memory, in a database record or on disk. Two nodes are equal when their paths
 * are equal and their types match; root and flags are not compared.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using IO;
using IO.Path;
using Newtonsoft.Json;

namespace SyncLib
{
    public abstract class NodeInfo : INodeInfo
    {
        public abstract bool ReadOnly
            {
            get;
            set;
            }
        public abstract bool Hidden
            {
            get;
            set;
            }
        /// <summary>
        /// Left out of serialization that honors IgnoreDataMember.
        /// </summary>
        [IgnoreDataMember]
        public IRootNode Root
            { get; set; }
        public NodeType Type
            { get; set; }

        public NodeInfo()
            { }
        public IPath Path
            { get; set; }


        /// <summary>
        /// Copies from another node, but rebuilds the path from that node's absolute path against
        /// the same root.
        /// </summary>
        public NodeInfo(INodeInfo info)
            {
            this.Root = info.Root;
            this.Type = info.Type;
            SetPathFromAbsolutePath(this.Root.Path, info.Path.Absolute);
            SetHidden(info);
            SetReadonly(info);
            }
        /// <summary>
        /// Both helpers replace Path outright with one built by the rootless factory, so calling
        /// either after a constructor discards the path the constructor built.
        /// </summary>
        protected void SetPathFromAbsolutePath(String root, String absolute)
            {
            this.Path = IO.Path.GlobalPathFactory.GetRootless().CreateFromAbsolutePath(root, absolute);
            }
        protected void SetPathFromRelativePath(String root, String relative)
            {
            this.Path = IO.Path.GlobalPathFactory.GetRootless().CreateFromRelativePath(root, relative);
            }
        /// <summary>
        /// With a null root nothing is set: Root and Path stay null and Type keeps its default.
        /// </summary>
        public NodeInfo(IRootNode pRoot, String pRelativePath, NodeType pType)
            {
            if (pRoot != null)
                {
                this.Root = pRoot;
                this.Type = pType;
                SetPathFromRelativePath(pRoot.Path, pRelativePath);
                }
            }
        /// <summary>
        /// Same as the relative form, but takes the absolute path from the entry's FullName.
        /// </summary>
        public NodeInfo(IRootNode pRoot, IFileSystemInfo pPathInfo, NodeType pType)
            {
            if (pRoot != null)
                {
                this.Root = pRoot;
                this.Type = pType;
                SetPathFromAbsolutePath(pRoot.Path, pPathInfo.FullName);
                }
            }
        private void SetReadonly(INodeInfo info)
            {
            this.ReadOnly = info.ReadOnly;
            }

        private void SetHidden(INodeInfo info)
            {
            this.Hidden = info.Hidden;
            }
        public override bool Equals(System.Object obj)
            {
            if (obj == null)
                {
                return false;
                }
            NodeInfo temp = obj as NodeInfo;
            if (temp == null)
                {
                return false;
                }
            return Equals(temp);
            }
        /// <summary>
        /// Path equality is whatever the IPath object defines; Type must also match.
        /// </summary>
        public Boolean Equals(INodeInfo p)
            {
            if (p == null)
                {
                return false;
                }
            if (!p.Path.Equals(this.Path))
                {
                return false;
                }
            if (p.Type != Type)
                {
                return false;
                }
            return true;
            }
        /// <summary>
        /// Leaves out ReadOnly and Hidden, as Equals does, so two equal nodes with different
        /// flags hash alike and can be used as dictionary keys.
        /// </summary>
        public override Int32 GetHashCode()
            {
            return (((17 * 23 ^ this.Path.Parent.GetHashCode()) * 23 ^ this.Path.Relative.GetHashCode()) * 23 ^ this.Type.GetHashCode()) * 23 ^ this.Path.Absolute.GetHashCode() * 23 ^ this.Path.Key.GetHashCode();
            }
        /// <inheritdoc />
        public override string ToString()
            {
            return $"[{this.Type.ToString()}][{this.Path.Relative}]";
            }
        }
    }
