/*
 * Local file node type with no behaviour of its own; both constructors pass their arguments
 * unchanged to LocalFileNode.
 */
using IO;
using Sync.Node;
using System.IO.Abstractions;

#nullable enable


namespace SyncLib.Client.Node
{
	public class ClientLocalFileNode : LocalFileNode
	{
		public ClientLocalFileNode(IRootNode pRoot, IFileInfo pInfo) : base(pRoot, pInfo)
		{
		}

		public ClientLocalFileNode(INodeInfo nodeInfo, IRootNode pRoot, IFileSystem fs) : base(nodeInfo, pRoot, fs)
		{
		}
	}
}
