/*
 * Handles a request to reindex one path in the local replica, requiring read access. The path is
 * resolved once in the constructor and then used by the safety check, the authorization and the
 * reindex.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.Replica;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class ReindexPath : SyncAction<Messages.Request.ReindexPath, ACK>
	{
		private readonly IPath _path;

		public ReindexPath(ISyncClient pClient, Messages.Request.ReindexPath pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(pRequestMessage.RelativePath);
			// If the archive already holds a node for this path, that node's path is used;
			// otherwise the path just created is kept.
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n))
			{
				_path = n.Path;
			}
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize()
		{
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override ACK Run() {
			LocalReplica.ReindexPath(_path);
			return new ACK(Request.ID, ResponseCode.Success);
		}
	}
}
