/*
 * Base for every node. It holds a root, a type and a path built by the global rootless path
 * factory from either an absolute or a relative path. Equality looks only at path and type, so
 * nodes under different root objects can still compare equal. The hash mixes several path parts
 * with the type.
 */
using Logging;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Sync.Node
{
    public abstract class NodeInfo : IO.INodeInfo
    {
        /// <summary>
        /// Leaves Path, Root and Type unset; subclasses must assign them before equality or hashing
        /// is used.
        /// </summary>
        public NodeInfo() {}

        /// <summary>
        /// Rebuilds the path from the source's absolute path under the copied root, rather than
        /// reusing the source's path object.
        /// </summary>
        public NodeInfo(IO.INodeInfo info)
        {
            this.Root = info.Root;
            this.Type = info.Type;
            this.SetPathFromAbsolutePath(this.Root.Path, info.Path.Absolute);
        }

        protected void SetPathFromAbsolutePath(string root, string absolute)
        {
            this.Path = IO.Path.GlobalPathFactory.GetRootless()
                .CreateFromAbsolutePath(root, absolute);
        }

        protected void SetPathFromRelativePath(string root, string relative)
        {
            this.Path = IO.Path.GlobalPathFactory.GetRootless()
                .CreateFromRelativePath(root, relative);
        }

		/// <summary>
		/// With a null root nothing is set, and Type stays at its default value.
		/// </summary>
		public NodeInfo( IO.IRootNode pRoot, string pRelativePath, IO.NodeType pType )
		{
			if(pRoot != null)
			{
				this.Root = pRoot;
	            this.Type = pType;
	            this.SetPathFromRelativePath(pRoot.Path, pRelativePath);
			}
		}

		public NodeInfo( IO.IRootNode pRoot, System.IO.Abstractions.IFileSystemInfo pPathInfo, IO.NodeType pType )
		{
			if(pRoot != null)
			{
				this.Root = pRoot;
	            this.Type = pType;
				this.SetPathFromAbsolutePath(pRoot.Path, pPathInfo.FullName);
			}
		}

		#region IEquatable<NodeInfo>
		
		public IO.Path.IPath Path {get;set;}

		[IgnoreDataMember]
		public IO.IRootNode Root	{ get;set; }

		public IO.NodeType Type	{ get; set; }

		public override bool Equals(object obj)
		{
			NodeInfo nodeInfo = obj as NodeInfo;
			// Correct data type?
			if (nodeInfo == null)
				return false;

			return this.Equals(nodeInfo);
		}

		/// <summary>
		/// Root is not compared, only the path's own equality and the node type.
		/// </summary>
		public bool Equals(IO.INodeInfo p)
		{
			if ((object)p == null)
				return false;
			
			if (!p.Path.Equals(this.Path))
				return false;

			if(p.Type != this.Type)
				return false;

			return true;
		}

		public override int GetHashCode()
		{
		    // Each step multiplies by 23 then XORs the next part. For example, 17*23 = 391 before
		    // the first XOR. Any null path part throws here.
		    unchecked // Overflow is fine, just wrap
		    {
		        int hash = 17;
		        hash = hash * 23 ^ this.Path.Parent.GetHashCode();
		        hash = hash * 23 ^ this.Path.Relative.GetHashCode();
		        hash = hash * 23 ^ this.Type.GetHashCode();
		        hash = hash * 23 ^ this.Path.Absolute.GetHashCode();
		        hash = hash * 23 ^ this.Path.Key.GetHashCode();
		        
		        return hash;
		    }
		}
		
		public override string ToString()
		{
			return String.Format("[{0}][{1}]", this.Type, this.Path.Relative);
		}
		#endregion
    }
}
