/*
 * Persisted row for one file or directory in a workspace, built from or refreshed by an INodeInfo.
 * The constructor and Update derive the parent, the lowered path and parent keys, and the type
 * name from the info. They copy times, size and hash only for files. Equals treats two nodes as
 * the same when the workspace, times, size, type and lowered keys match and the hashes match or
 * one is missing, and GetHashCode follows that rule. GetNodeType maps the stored type text back to
 * NodeType.
 */
using System;
using DB;
using DB.Models;
using IO;
using IO.Path;
using SyncLib.DB;
using System.ComponentModel.DataAnnotations.Schema;
using SyncLib;

namespace SyncLib.DB.Models
{
    [Serializable]
    public class Node : Entity
    {
        #region Columns

        /// <summary>
        /// Workspace name
        /// </summary>
        [Column("workspacename")]
        public string WorkspaceName { get; set; } = "";

        /// <summary>
        /// Relative filepath
        /// </summary>
        [Column("path")]
        public string Path { get; set; } = "";

        /// <summary>
        /// Path lowered
        /// </summary>
        [Column("pathkey")]
        public string PathKey { get; set; } = "";

        /// <summary>
        /// Timestamp of last modification.
        /// </summary>
        [Column("mtime")]
        public int Mtime { get; set; }

        /// <summary>
        /// Relative path of the parent. Empty if parent is Workspace.
        /// </summary>
        [Column("parent")]
        public string Parent { get { return _Parent; } set { _Parent = value == null ? "" : value; } }

        /// <summary>
        /// Parent lowered
        /// </summary>
        [Column("parentkey")]
        public string ParentKey { get { return _ParentKey; } set { _ParentKey = value == null ? "" : value; } }

        /// <summary>
        /// Checksum of the data. Files only.
        /// </summary>
        [Column("hash")]
        public string Hash { get { return _Hash; } set { _Hash = value == null ? "" : value; } }

        /// <summary>
        /// Time of first creation
        /// </summary>
        [Column("ctime")]
        public int? Ctime { get { return _Ctime; } set { _Ctime = value != null ? (int)value : default; } }
        /// <summary>
        /// Backing field for Ctime: assigning null stores 0, so the getter never yields null.
        /// </summary>
        private int _Ctime;

        /// <summary>
        /// Size in bytes. Files only.
        /// </summary>
        [Column("size")]
        public long? Size { get { return _Size; } set { _Size = value != null ? (long)value : default; } }
        /// <summary>
        /// Backing field for Size; null is stored as 0 in the same way.
        /// </summary>
        private long _Size;

        /// <summary>
        /// Node type
        /// </summary>
        [Column("type")]
        public string Type { get; set; } = "";

        #endregion

        #region Variables

        /// <summary>
        /// These start empty and their setters turn null into "", so calls such as ParentKey.Equals
        /// in Equals never run on null.
        /// </summary>
        private string _Parent = "";
        private string _ParentKey = "";
        private string _Hash = "";

        #endregion

        #region Constructor

        public Node()
        {
        }

        /// <summary>
        /// WorkspaceName comes from the caller, not from the info.
        /// </summary>
        public Node(INodeInfo pInfo, string pWorkspacename)
        {
            // An empty or null parent becomes "", which marks a node at the workspace root. The
            // keys are lowered copies so lookups ignore case; for example, Path "Docs/A.txt" gives
            // PathKey "docs/a.txt".
            Parent = string.IsNullOrEmpty(pInfo.Path.Parent.Relative) ? "" : pInfo.Path.Parent.Relative;
            ParentKey = Parent.ToLower();
            Path = pInfo.Path.Relative;
            PathKey = Path.ToLower();
            Type = pInfo.Type.ToString();
            WorkspaceName = pWorkspacename;

            // Only files carry times, size and hash; for other types these stay at 0 and "".
            if (pInfo.Type == NodeType.File)
            {
                Mtime = (pInfo as IFileNode).LastWriteTimeUtc;
                Ctime = (pInfo as IFileNode).CreationTimeUtc;
                Size = (pInfo as IFileNode).Size;
                Hash = (pInfo as IFileNode).Hash;
            }
        }

        /// <summary>
        /// Refreshes an existing row in place. WorkspaceName is kept, and for a non-file the
        /// previous time, size and hash values are left as they were.
        /// </summary>
        public void Update(INodeInfo pInfo)
        {
            Parent = string.IsNullOrEmpty(pInfo.Path.Parent.Relative) ? "" : pInfo.Path.Parent.Relative;
            ParentKey = Parent.ToLower();
            Path = pInfo.Path.Relative;
            PathKey = Path.ToLower();
            Type = pInfo.Type.ToString();

            if (pInfo.Type == NodeType.File)
            {
                Mtime = (pInfo as IFileNode).LastWriteTimeUtc;
                Ctime = (pInfo as IFileNode).CreationTimeUtc;
                Size = (pInfo as IFileNode).Size;
                Hash = (pInfo as IFileNode).Hash;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Type holds either an enum name written by the constructor (pInfo.Type.ToString(), e.g.
        /// "File") or a lowercase form. The lowercase forms are mapped to enum names before
        /// parsing.
        /// </summary>
        public NodeType GetNodeType()
        {
            string type = Type;

            if (type == "file")
                type = "File";

            else if (type == "folder")
                type = "Directory";

            else if (type == "directory")
                type = "Directory";

            // Enum.Parse here is case-sensitive and throws ArgumentException for any other text,
            // including the empty default Type.
            return (NodeType)Enum.Parse(typeof(NodeType), type);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Path and Parent are compared only through their lowered keys, so nodes that differ only
        /// in letter case are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool areEqual = true;

            if (obj == null || (GetType() != obj.GetType()))
                return false;

            Node n = (Node)obj;

            // A missing hash on either side counts as a match. A node with hash "" and one with
            // hash "abc" are unequal only if some other field differs.
            if (string.IsNullOrEmpty(Hash) || string.IsNullOrEmpty(n.Hash))
            {
                areEqual = true;
            }
            //If both hashes are there, compare them
            else if (!string.IsNullOrEmpty(Hash) && !string.IsNullOrEmpty(n.Hash))
            {
                areEqual = Hash.Equals(n.Hash);
            }

            // Ctime and Size compare the non-null values their getters return.
            if (WorkspaceName.Equals(n.WorkspaceName) && areEqual)
                if (Mtime.Equals(n.Mtime))
                    if (Ctime.Equals(n.Ctime))
                        if (Size.Equals(n.Size) && Type.Equals(n.Type) && PathKey.Equals(n.PathKey) && ParentKey.Equals(n.ParentKey))
                            return true;

            return false;
        }

        /// <summary>
        /// Hashes only fields that Equals compares exactly; Path, Parent and Hash are left out.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply-and-xor wrap on overflow instead of throwing in a
                // checked build. Hash must stay out because Equals can call nodes with different
                // hashes equal, and equal nodes need equal hash codes.
                var hash = 28;

                hash = (hash * 27) ^ WorkspaceName.GetHashCode();
                hash = (hash * 27) ^ Mtime.GetHashCode();
                hash = (hash * 27) ^ Ctime.GetHashCode();
                hash = (hash * 27) ^ Size.GetHashCode();
                hash = (hash * 27) ^ Type.GetHashCode();
                hash = (hash * 27) ^ PathKey.GetHashCode();
                hash = (hash * 27) ^ ParentKey.GetHashCode();

                return hash;
            }
        }

        public override string ToString()
        {
            // Hash, times and size are not part of this text.
            return $"[Path {Path}] [Parent {Parent}] [PathKey {PathKey}] [Node type {Type}] [Workspace {WorkspaceName}]";
        }

        #endregion
    }
}
