/*
 * Root for remote nodes; the default has an empty path.
 */
using System.IO.Abstractions;

namespace Sync.Node
{
	public class RemoteRootNode : RootNode, IRemoteRootNode
	{
		public RemoteRootNode() : base("") {}

		public RemoteRootNode(string pRootPath) : base(pRootPath) {}
	}
}
