/*
 * Directory node whose path is set from a relative path under the given root.
 */
using Sync.Node;
using System.IO;

namespace Sync.Node
{
	public class SyncDirectoryNode : DirectoryNode, ILocalDirectoryNode
	{	
		public SyncDirectoryNode( IO.IRootNode pRoot, string pRelativePath ) : base( pRoot, pRelativePath )
		{	
			this.SetPathFromRelativePath(pRoot.Path, pRelativePath);
		}	
	}
}
