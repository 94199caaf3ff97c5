/*
 * Local directory nodes hold an IDirectoryInfo from an injectable file system. They also offer
 * static helpers that wrap arrays of directory and file infos into node lists. File nodes are
 * built through the Unity container rather than directly.
 */
using System.IO.Abstractions;
using System.Collections.Generic;
using Unity;

namespace Sync.Node
{
	public class LocalDirectoryNode : DirectoryNode, ILocalDirectoryNode
	{	
		IDirectoryInfo Info {get;set;}

		/// <summary>
		/// Represents the root itself: the relative path is empty and Info points at the root
		/// directory.
		/// </summary>
		public LocalDirectoryNode( IO.IRootNode pRoot, IFileSystem fs ) : base( pRoot, "" )
		{	
			this.Info = fs.DirectoryInfo.FromDirectoryName( pRoot.Path );	
		}

		public LocalDirectoryNode( IO.IRootNode pRoot, IDirectoryInfo pInfo) : base(pRoot, pInfo)
		{	
			this.Info = pInfo;	
		}

		/// <summary>
		/// Only the relative path comes from nodeInfo; Info is still resolved from the root's path.
		/// </summary>
		public LocalDirectoryNode( IO.INodeInfo nodeInfo, IO.IRootNode pRoot, IFileSystem fs ) : base(pRoot, nodeInfo.Path.Relative)
		{	
			this.Info = fs.DirectoryInfo.FromDirectoryName( pRoot.Path );
		}
		
		#region IEquatable<NodeInfo>	

		/// <summary>
		/// Compares through object equality, so it is true only when p is another node whose path
		/// and type match.
		/// </summary>
		public bool Equals(IO.IRootNode p)
		{
			return base.Equals((object)p);
		}

		#endregion

		public static List<IO.IDirectoryNode> GetDirectoryNodes( RootNode pRoot, IDirectoryInfo[] pDirectories )
		{
			List<IO.IDirectoryNode> nodes = new List<IO.IDirectoryNode>();

			foreach ( IDirectoryInfo dir in pDirectories )
			{
				nodes.Add( new LocalDirectoryNode( pRoot, dir ) );
			}

			return nodes;
		}

		/// <summary>
		/// Each file node is resolved from the container registration named "node_info", with the
		/// root and file info passed as constructor overrides. The result is whichever
		/// ILocalFileNode type that registration supplies.
		/// </summary>
		public static List<IO.IFileNode> GetFileNodes( RootNode pRoot, IFileInfo[] pFileInfos )
		{
			List<IO.IFileNode> nodes = new List<IO.IFileNode>();

			foreach ( IFileInfo dir in pFileInfos )
			{
				ILocalFileNode node = Utilities.SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
					new Unity.Resolution.DependencyOverride(typeof(IO.IRootNode),pRoot),
					new Unity.Resolution.DependencyOverride(typeof(IFileInfo),dir)
				);
				nodes.Add(node);
			}

			return nodes;
		}
		
	}
}
