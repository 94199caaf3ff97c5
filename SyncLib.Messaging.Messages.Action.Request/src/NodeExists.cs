/*
 * Answers whether a node exists at a relative path in the local replica, needing read access. The
 * constructor resolves the path through the archive and takes its stored form when found. Run then
 * looks the path up again through the replica and returns only the yes/no result.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class NodeExists : SyncAction<Messages.Request.NodeExists, Messages.Response.NodeExists>
	{
		private readonly IPath _path;

		public NodeExists(ISyncClient pClient, Messages.Request.NodeExists pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n)) {
				_path = n.Path;
			}
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Messages.Response.NodeExists Run() {
			return new Messages.Response.NodeExists(Request.ID, ResponseCode.Success, LocalReplica.TryGetNode(_path, out var _));
		}
	}
}
