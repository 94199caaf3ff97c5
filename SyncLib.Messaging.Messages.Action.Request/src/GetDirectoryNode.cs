/*
 * Returns the directory node at a relative path in the local replica, needing read access. The
 * lookup happens once, in the constructor, through the replica's directory lookup. Run only wraps
 * the node found there in a success response and does not query again.
 */
using Logging;
using Messaging.Action;
using Messaging.Enum;
using Messaging.Message;
using Messaging.Response;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
using System;
using Messaging.Request;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using SyncLib.Utils;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class GetDirectoryNode : SyncAction<Messages.Request.GetDirectoryNode, Response.GetDirectoryNode>
	{
		private readonly IPath _path;

		private readonly IDirectoryNode directoryNode;

		public GetDirectoryNode(ISyncClient pClient, Messages.Request.GetDirectoryNode pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			// On a hit the stored path replaces the built one, so the safety and access checks see
			// the node's path as the replica holds it.
			if (LocalReplica.TryGetDirectoryNode(_path, out directoryNode)) {
				_path = directoryNode.Path;
			}
		}

		protected override bool CheckSafePath() {
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Response.GetDirectoryNode Run() {
			return new Response.GetDirectoryNode(Request.ID, ResponseCode.Success, directoryNode);
		}
	}
}
