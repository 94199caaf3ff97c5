using System.Text.Json.Serialization;

namespace Sync.Node
{
	/// <summary>
	/// Base for file nodes; adds size, Unix-second timestamps and hash to path and type equality.
	/// </summary>
	public abstract class FileNode : NodeInfo, IO.IFileNode
	{
        public abstract int CreationTimeUtc {get; set;}
        public abstract int LastWriteTimeUtc {get; set;}
		public abstract long Size {get; set;}
        public abstract string Hash {get;set;}

		protected FileNode( IO.IRootNode pRoot, string pRelativePath ) : base( pRoot, pRelativePath, IO.NodeType.File ) { }

		protected FileNode( IO.IRootNode pRoot, System.IO.Abstractions.IFileSystemInfo pPathInfo ) : base( pRoot, pPathInfo, IO.NodeType.File ) { }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			FileNode fileNode = obj as FileNode;
			if (fileNode == null)
				return false;
			
			return Equals(fileNode);
		}

		public bool Equals(IO.IFileNode p)
		{
			// Correct base type?
			if ( !base.Equals(p) )
				return false;

			// Size check
			if ( p.Size != this.Size )
				return false;

			// A hash counts only when both sides have a non-blank one; otherwise write time
			// decides.
			bool hasHash = !string.IsNullOrWhiteSpace(this.Hash) && !string.IsNullOrWhiteSpace(p.Hash);
			
			// LastWriteTime check
			// Skip if hash available
			if ( !hasHash  && (this.LastWriteTimeUtc != p.LastWriteTimeUtc) )
				return false;

			// Hash check 
			if( hasHash && (this.Hash.Trim() != p.Hash.Trim()) )
				return false;

			// Create Time  check
			// Skip as this will cause duplicate files to be flagged as different

			return true;
		}

		/// <summary>
		/// Combines only base and size; write time and hash are left out, as equality may
		/// skip either of them.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode() * 23 ^ this.Size.GetHashCode();
		}
    }
}
