/*
 * Remote directory nodes are built from another directory node, a JSON record, or an explicit
 * path.
 */
using System.Text.Json.Serialization;

namespace Sync.Node
{
	public class RemoteDirectoryNode : DirectoryNode, IRemoteDirectoryNode
	{
        [JsonConstructor]
		public RemoteDirectoryNode( IO.IDirectoryNode pNode ) : base(new RemoteRootNode(), pNode?.Path.Relative ?? "") {
			if(pNode != null)
				SetPathFromAbsolutePath(Root.Path, pNode.Path.Absolute);
		}

		/// <summary>
		/// The base already sets the path from pNode.Path, and the body builds it again the same
		/// way.
		/// </summary>
		public RemoteDirectoryNode( IO.IRootNode pRoot, JsonNodeInfo pNode ) : base(pRoot,pNode.Path) {
			if(pNode != null)
				SetPathFromRelativePath(Root.Path, pNode.Path);
		}

		/// <summary>
		/// The given path object replaces the one the base built from the JSON path.
		/// </summary>
		public RemoteDirectoryNode( IO.IRootNode pRoot, JsonNodeInfo pNode, IO.Path.IPath path ) : base(pRoot,pNode.Path) {
			if(pNode != null)
				this.Path = path;
		}


		public RemoteDirectoryNode() : base(new RemoteRootNode(), "") {}
    }
}
