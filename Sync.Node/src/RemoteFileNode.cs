/*
 * Remote file nodes keep size, times and hash as plain stored values, copied from another file
 * node or a JSON record. The hash is kept only when preserveHash is set. An empty hash makes
 * FileNode equality compare last write times instead.
 */
using DaldeNor;
using System.IO.Abstractions;
using System.Text.Json.Serialization;

namespace Sync.Node
{
	public class RemoteFileNode : FileNode, IRemoteFileNode
	{
		public override long Size {get;set;}
        public override int CreationTimeUtc {get;set;}
        public override int LastWriteTimeUtc {get;set;}
        public override string Hash {get;set;}

		public RemoteFileNode() : base(new RemoteRootNode(), ""){}

		/// <summary>
		/// Places the copy under a new empty remote root; the path is rebuilt from the source's
		/// absolute path.
		/// </summary>
		public RemoteFileNode( IO.IFileNode pNode, bool preserveHash = false) : base(new RemoteRootNode(),pNode.Path.Relative) {
			if(pNode != null)
			{
				this.SetPathFromAbsolutePath(Root.Path, pNode.Path.Absolute);
				this.Size = pNode.Size;
				this.CreationTimeUtc = pNode.CreationTimeUtc;
				this.LastWriteTimeUtc = pNode.LastWriteTimeUtc;
				this.Hash = preserveHash ? pNode.Hash : string.Empty;
			}
		}

		public RemoteFileNode( IO.IRootNode pRoot, JsonNodeInfo pNode, bool preserveHash = false) : base(pRoot,pNode.Path)
		{
			if(pNode != null)
			{
				this.SetPathFromRelativePath(Root.Path, pNode.Path);
				this.Size = pNode.Size;
				// The JSON times are long and are cast down to the int properties.
				this.CreationTimeUtc = (int)pNode.Ctime;
				this.LastWriteTimeUtc = (int)pNode.Mtime;
				this.Hash = preserveHash ? pNode.Hash : string.Empty;
			}
		}

		public RemoteFileNode( IO.IRootNode pRoot, JsonNodeInfo pNode, IO.Path.IPath path, bool preserveHash = false) : base(pRoot,pNode.Path)
		{
			if(pNode != null)
			{
				this.Path = path;
				this.Size = pNode.Size;
				this.CreationTimeUtc = (int)pNode.Ctime;
				this.LastWriteTimeUtc = (int)pNode.Mtime;
				this.Hash = preserveHash ? pNode.Hash : string.Empty;
			}
		}
    }
}
