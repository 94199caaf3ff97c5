using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using System.IO;

namespace SyncLib.Messaging.Messages.Action.Request
{
	/// <summary>
	/// Handles a peer's request to add a file. Like AddDirectory, it keeps the write access
	/// default.
	/// </summary>
	public class AddFile : SyncAction<Messages.Request.AddFile, ACK>
	{
		private readonly IPath _path;

		public AddFile(ISyncClient pClient, Messages.Request.AddFile pRequestMessage) : base(pClient, pRequestMessage) {
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.Node.RelativePath);

			/* this method is asymetric, in that RemoteDirectoryNode as been passed with an
			 * actual name, but the underlying request only contains a relative path. Because of this
			 * we'll check to see if the "parent" is already known - because the parent is likely to already be
			 * normalized and in the DB due to comparison. As we are using case insensitive filesystem (OSX HFS) a direct
			 * Archive.TryGetNode would return the CURRENT CASE of the existing filepath, meaning the STORED name
			 * was used, and hence the normalize CLIENT filename is destroyed (as it is saved to database)
			 */

			if (LocalReplica.Archive.TryGetNode(_path.Parent, out INodeInfo pNode))
			{
				// This is the same rebuild as AddDirectory, e.g. stored "Docs" + separator +
				// "a.txt" for a request of "docs/a.txt".
				string newRelativePath = pNode.Path.Relative + Path.DirectorySeparatorChar + _path.Name;

				// Because we've made a new Relative path, we also need to make a new Path Object because
				// the database is not aware that the new path should be added to the database

				_path = LocalReplica.PathFactory.CreateFromRelativePath(newRelativePath);
			}

		}

		protected override bool CheckSafePath() {
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			// A null node or an empty node path is denied early. Access itself is judged on the
			// rebuilt _path.
			return Request.Node == null || string.IsNullOrEmpty(Request.Node.Path)
			? PermissionResult.Denied
			: LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override ACK Run() {
			LocalReplica.CreateParentsForNode(_path, false);

			// Unlike AddDirectory, the remote replica is passed along with the new node.
			LocalReplica.AddFile(new RemoteFileNode(LocalReplica.Root.Root, Request.Node, _path), RemoteReplica);
			return new ACK(Request.ID, ResponseCode.Success);
		}
	}
}
