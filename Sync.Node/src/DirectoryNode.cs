/*
 * Abstract base for directory nodes: it only passes root and path to NodeInfo and fixes the node
 * type to Directory.
 */
using Sync.Node;

namespace Sync.Node
{
	public abstract class DirectoryNode : NodeInfo, IO.IDirectoryNode
	{
		protected DirectoryNode( IO.IRootNode pRoot, string pRelativePath ) : base( pRoot, pRelativePath, IO.NodeType.Directory ) { }
				
		protected DirectoryNode( IO.IRootNode pRoot, System.IO.Abstractions.IFileSystemInfo pPathInfo ) : base( pRoot, pPathInfo, IO.NodeType.Directory ) { }
	}
}
