/*
 * Handles a request to delete a file or directory at a relative path in the local replica. The
 * path is resolved at construction, using the archive's stored path when the node is known. Run
 * passes that path and the requested node type to the replica's delete, then acknowledges success.
 */
using Messaging.Action;
using Messaging.Request;
using Messaging.Response;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
using System;
using Messaging.Enum;
using Logging;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.Utilities;
using System.IO;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using SyncLib.Utils;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class Delete : SyncAction<Messages.Request.Delete, ACK>
	{
		private readonly IPath _path;

		public Delete(ISyncClient pClient, Messages.Request.Delete pRequestMessage) : base(pClient, pRequestMessage) {

			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);

			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo pNode)) {
				_path = pNode.Path;
			}
		}

		protected override bool CheckSafePath() {
			return _path.IsSafePath;
		}

		/// <summary>
		/// RequiredAccess is never lowered here, so the check uses the base default of write
		/// access; a null or empty relative path is denied outright.
		/// </summary>
		protected override PermissionResult Authorize() {
			return Request.RelativePath == null || string.IsNullOrEmpty(Request.RelativePath)
			? PermissionResult.Denied
			: LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override ACK Run() {
			LocalReplica.Delete(_path, Request.NodeType);
			return new ACK(Request.ID, ResponseCode.Success);
		}
	}
}
