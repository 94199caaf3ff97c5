/*
 * Base for file nodes that adds size, timestamps and hash to the shared path and type, and defines
 * when two file nodes count as the same version. Equality needs matching path and type, size and
 * last-write time, and matching hashes only when both sides have one.
 */
using System;
using System.Diagnostics.Contracts;
using Newtonsoft.Json;
using IO;

namespace SyncLib
{
    public abstract class FileNode : NodeInfo, IFileNode
    {
        protected FileNode(IRootNode pRoot, String pRelativePath) : base(pRoot, pRelativePath, NodeType.File)
            { }

        protected FileNode(IRootNode pRoot, System.IO.Abstractions.IFileSystemInfo pPathInfo) : base(pRoot, pPathInfo, NodeType.File)
            { }
        public abstract int CreationTimeUtc
            {
            get;
            set;
            }
        public abstract int LastWriteTimeUtc
            {
            get;
            set;
            }
        public abstract long Size
            {
            get;
            set;
            }
        public abstract string Hash
            {
            get;
            set;
            }
        public override bool Equals(System.Object obj)
            {
            if (obj == null)
                {
                return false;
                }
            FileNode temp = obj as FileNode;
            if (temp == null)
                {
                return false;
                }
            return Equals(temp);
            }
        public Boolean Equals(IFileNode p)
            {
            if (!base.Equals(p))
                {
                return false;
                }
            if (p.Size != Size)
                {
                return false;
                }
            if (LastWriteTimeUtc != p.LastWriteTimeUtc)
                {
                return false;
                }
            // A blank hash on either side skips this check, and surrounding whitespace is ignored:
            // "ab " equals "ab", and "" equals "ab".
            if (String.IsNullOrWhiteSpace(this.Hash) == false && String.IsNullOrWhiteSpace(p.Hash) == false && this.Hash.Trim() != p.Hash.Trim())
                {
                return false;
                }
            return true;
            }
        /// <summary>
        /// The hash is not mixed in because Equals may ignore it, so file nodes that compare equal
        /// with a blank hash still hash alike.
        /// </summary>
        public override Int32 GetHashCode()
            {
            return ((((base.GetHashCode() * 23) ^ LastWriteTimeUtc.GetHashCode()) * 23) ^ Size.GetHashCode());
            }
        }
    }
