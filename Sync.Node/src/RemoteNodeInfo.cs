/*
 * Generic remote node with no file or directory specifics; it copies root, type and path from
 * another node.
 */
using System.IO;

namespace Sync.Node
{
	public class RemoteNodeInfo : NodeInfo
	{
		public RemoteNodeInfo() {}

		public RemoteNodeInfo(IO.INodeInfo pNode)
		{
			if(pNode != null)
			{
				this.Root = pNode.Root;
				this.Type = pNode.Type;
				this.SetPathFromAbsolutePath(Root.Path, pNode.Path.Absolute);
			}
		}

		public RemoteNodeInfo( RootNode pRoot, IO.NodeType pType ) : base(pRoot, "", pType ) {}
	}
}
