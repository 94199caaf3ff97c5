/*
 * Local root whose path is the full name of the given directory.
 */
using System.IO.Abstractions;

namespace Sync.Node
{
	public class LocalRootNode : RootNode, ILocalRootNode
	{
		public LocalRootNode(IDirectoryInfo pRoot) : base(pRoot.FullName) {}
	}
}
