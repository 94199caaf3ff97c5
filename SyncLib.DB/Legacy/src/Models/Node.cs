/*
 * Keeps one filesystem node's metadata for a workspace as a serialisable entity. Every property
 * setter calls Validate, which turns null strings into "" and null numbers or flags into 0 or
 * false, so after any assignment no field reads as null, which Equals and GetHashCode rely on.
 * Nodes are built or refreshed from an INodeInfo, taking times, size and hash for files only, and
 * are matched by the lowercase PathKey and ParentKey rather than by Path.
 */
using DB.Models;
using IO;
using System;
namespace SyncLib.DB.Models
{
    [Serializable]
    public class Node : Entity
    {
        private string _WorkspaceName;
        public string WorkspaceName
        {
            get
            {
                return _WorkspaceName;
            }
            set
            {
                _WorkspaceName = value;
                Validate();
            }
        }
        private string _Path;
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
                // Validate runs after the write, so assigning null ends as "": Validate sees the
                // null and reassigns through this setter, which calls Validate once more.
                Validate();
            }
        }
        private string _Hash;
        public string Hash
        {
            get
            {
                return _Hash;
            }
            set
            {
                _Hash = value;
                Validate();
            }
        }
        private int? _Mtime;
        /// <summary>
        /// Nullable in type only: Validate turns null into 0, so reads return 0 rather than null;
        /// the same holds for Ctime and Size, and false for Hidden and ReadOnly.
        /// </summary>
        public int? Mtime
        {
            get
            {
                return _Mtime;
            }
            set
            {
                _Mtime = value;
                Validate();
            }
        }
        private int? _Ctime;
        public int? Ctime
        {
            get
            {
                return _Ctime;
            }
            set
            {
                _Ctime = value;
                Validate();
            }
        }
        private bool? _Hidden;
        public bool? Hidden
        {
            get
            {
                return _Hidden;
            }
            set
            {
                _Hidden = value;
                Validate();
            }
        }
        private long? _Size;
        public long? Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
                Validate();
            }
        }
        private string _Type;
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                Validate();
            }
        }
        private bool? _ReadOnly;
        public bool? ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                Validate();
            }
        }
        private string _Parent;
        public string Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                _Parent = value;
                Validate();
            }
        }
        private string _PathKey;
        public string PathKey
        {
            get
            {
                return _PathKey;
            }
            set
            {
                _PathKey = value;
                Validate();
            }
        }
        private string _ParentKey;
        public string ParentKey
        {
            get
            {
                return _ParentKey;
            }
            set
            {
                _ParentKey = value;
                Validate();
            }
        }

        /// <summary>
        /// Validate fills every field, giving empty strings, zero times and size, and false flags.
        /// </summary>
        public Node()
        {
            Validate();
        }
        /// <summary>
        /// The first setter call already runs Validate, so the fields are non-null from that point
        /// even though this constructor does not chain to Node().
        /// </summary>
        public Node(INodeInfo pInfo, string pWorkspacename)
        {
            // An empty or null parent path is stored as "", so the ToLower on the next line always
            // has a string.
            Parent = string.IsNullOrEmpty(pInfo.Path.Parent.Relative) ? "" : pInfo.Path.Parent.Relative;
            ParentKey = Parent.ToLower();
            Path = pInfo.Path.Relative;
            // Keys are lowercased paths, e.g. "Docs/Report.PDF" gives "docs/report.pdf", so key
            // lookups and Equals ignore case.
            PathKey = Path.ToLower();
            ReadOnly = pInfo.ReadOnly;
            Hidden = pInfo.Hidden;
            Type = pInfo.Type.ToString();

            WorkspaceName = pWorkspacename;
            // Only files copy times, size and hash; other node types keep Validate's defaults, 0
            // and "".
            if (pInfo.Type == IO.NodeType.File)
            {
                Mtime = (pInfo as IFileNode).LastWriteTimeUtc;
                Ctime = (pInfo as IFileNode).CreationTimeUtc;
                Size = (pInfo as IFileNode).Size;
                Hash = (pInfo as IFileNode).Hash;
            }

            Validate();
        }
        /// <summary>
        /// Refreshes paths, flags and type from pInfo but leaves WorkspaceName unchanged.
        /// </summary>
        public void Update(INodeInfo pInfo)
        {
            Parent = string.IsNullOrEmpty(pInfo.Path.Parent.Relative) ? "" : pInfo.Path.Parent.Relative;
            ParentKey = Parent.ToLower();
            Path = pInfo.Path.Relative;
            PathKey = Path.ToLower();
            ReadOnly = pInfo.ReadOnly;
            Hidden = pInfo.Hidden;
            Type = pInfo.Type.ToString();

            // For non-file nodes the earlier Mtime, Ctime, Size and Hash stay as they were instead
            // of being reset.
            if (pInfo.Type == IO.NodeType.File)
            {
                Mtime = (pInfo as IFileNode).LastWriteTimeUtc;
                Ctime = (pInfo as IFileNode).CreationTimeUtc;
                Size = (pInfo as IFileNode).Size;
                Hash = (pInfo as IFileNode).Hash;
            }

            Validate();
        }
        /// <summary>
        /// Recurses through the setters: each fix-up assigns a property whose setter calls Validate
        /// again, and each nested call repairs the next null, so the depth is bounded by the number
        /// of null fields.
        /// </summary>
        public void Validate()
        {
            if (!Mtime.HasValue)
                this.Mtime = Mtime ?? 0;

            if (!Ctime.HasValue)
                this.Ctime = Ctime ?? 0;

            if (!Hidden.HasValue)
                this.Hidden = Hidden ?? false;

            if (!Size.HasValue)
                this.Size = Size ?? 0;

            if (!ReadOnly.HasValue)
                this.ReadOnly = ReadOnly ?? false;

            if (!Mtime.HasValue)
                this.Mtime = Mtime ?? 0;

            if (WorkspaceName == null)
                this.WorkspaceName = "";

            if (Path == null)
                this.Path = "";

            if (Hash == null)
                this.Hash = "";

            if (Type == null)
                this.Type = "";

            if (Parent == null)
                this.Parent = "";

            if (PathKey == null)
                this.PathKey = "";

            if (ParentKey == null)
                this.ParentKey = "";
        }
        /// <summary>
        /// Maps lowercase "file", "folder" and "directory" to "File" and "Directory"; other text
        /// reaches Enum.Parse unchanged and case-sensitive, so the empty Type that Validate leaves
        /// throws.
        /// </summary>
        public NodeType GetNodeType()
        {
            var type = Type;
            if (type == "file") { type = "File"; }
            else if (type == "folder") { type = "Directory"; }
            else if (type == "directory") { type = "Directory"; }

            return (NodeType)Enum.Parse(typeof(NodeType), type);
        }

        /// <summary>
        /// Matches on lowercase keys instead of Path and Parent, so nodes whose paths differ only
        /// in case are equal when their keys came from the constructor or Update.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            Node node = obj as Node;
            bool hashCompare = true;

            // A hash counts only when both sides have one: "" against "ab12" passes, while "ab12"
            // against "cd34" fails.
            if (string.IsNullOrEmpty(this.Hash) || string.IsNullOrEmpty(node.Hash))
                hashCompare = true;
            else if (!string.IsNullOrEmpty(this.Hash) && !string.IsNullOrEmpty(node.Hash))
                hashCompare = this.Hash.Equals(node.Hash);

            // These Equals calls need no null checks, because Validate keeps WorkspaceName, Type
            // and the keys non-null.
            if (WorkspaceName.Equals(node.WorkspaceName) && hashCompare && Mtime.Equals(node.Mtime) && Ctime.Equals(node.Ctime) &&
                Hidden.Equals(node.Hidden) && Size.Equals(node.Size) && Type.Equals(node.Type) && ReadOnly.Equals(node.ReadOnly)
                && PathKey.Equals(node.PathKey) && ParentKey.Equals(node.ParentKey))
                return true;

            return false;
        }
        /// <summary>
        /// Hashes only fields that Equals compares exactly; Hash is left out because Equals
        /// handles it loosely.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((((((((unchecked(28 * 27) ^ WorkspaceName.GetHashCode()) * 27 ^ PathKey.GetHashCode()) * 27 ^ 0) * 27 ^
                   Mtime.GetHashCode()) * 27 ^ Ctime.GetHashCode()) * 27 ^ Hidden.GetHashCode()) * 27 ^ Size.GetHashCode()) * 27
                         ^ Type.GetHashCode()) * 27 ^ ReadOnly.GetHashCode()) * 27 ^ ParentKey.GetHashCode()) * 27 ^ PathKey.GetHashCode()) * 27
                         ^ ParentKey.GetHashCode();
        }
        /// <summary>
        /// Log summary; times, size, hash and flags are omitted.
        /// </summary>
        public override string ToString()
        {
            return "[Path " + Path + "] [Parent " + Parent + "] [PathKey " + PathKey + "] [Node type " + Type + "] [Workspace " + WorkspaceName + "]";
        }
    }
}
