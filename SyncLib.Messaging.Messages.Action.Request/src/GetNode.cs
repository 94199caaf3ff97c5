/*
 * Returns the node at a relative path in the local replica, needing read access. The lookup runs
 * once in the constructor through the replica, and the node's stored path then drives the safety
 * and access checks. Run returns that node without looking again.
 */
using Logging;
using Messaging.Action;
using Messaging.Enum;
using Messaging.Exception;
using Messaging.Message;
using Messaging.Response;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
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
	public class GetNode : SyncAction<Messages.Request.GetNode, Response.GetNode>
	{
		private readonly IPath _path;

		private readonly INodeInfo node;

		public GetNode(ISyncClient pClient, Messages.Request.GetNode pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			// On a miss the path built from the request stays in use.
			if (LocalReplica.TryGetNode(_path, out node)) {
				_path = node.Path;
			}
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Response.GetNode Run() {
			return new Response.GetNode(Request.ID, ResponseCode.Success, node);
		}
	}
}
