/*
 * Returns the stored file node at a relative path, needing read access. The constructor resolves
 * the node once through the replica's file lookup and takes its stored path for the safety and
 * access checks. Run only wraps that node in a success response.
 */
using Logging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Message;
using Messaging.Request;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.Exceptions;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using SyncLib.Utils;
using System;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class GetFileNode : SyncAction<Messages.Request.GetFileNode, Response.GetFileNode>
	{
		private readonly IPath _path;

		private readonly IFileNode filenode;

		public GetFileNode(ISyncClient pClient, Messages.Request.GetFileNode pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			// On a miss the path built from the request is kept for the checks.
			if (LocalReplica.TryGetFileNode(_path, out filenode)) {
				_path = filenode.Path;
			}
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Response.GetFileNode Run() {
			return new Response.GetFileNode(Request.ID, ResponseCode.Success, filenode);
		}
	}
}
