/*
 * Lists the child nodes of one directory path in the local replica, needing read access. The path
 * is resolved at construction, taking the archive's stored path when known. An unsafe path is
 * recorded in ProblemPaths as BadPath, and Run returns the replica's children with an empty
 * problem map and a local timestamp.
 */
using Logging;
using Messaging.Action;
using Messaging.Exception;
using Messaging.Message;
using Messaging.Response;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
using System;
using System.Collections.Generic;
using Messaging.Enum;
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
	public class GetNodes : SyncAction<Messages.Request.GetNodes, Response.GetNodes>
	{
		private readonly IPath _path;

		public GetNodes(ISyncClient pClient, Messages.Request.GetNodes pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n)) {
				_path = n.Path;
			}
		}

		protected override bool CheckSafePath() {
			if (!_path.IsSafePath) {
				ProblemPaths.Add(_path.Relative, ResponseCode.BadPath);
				return false;
			}
			return true;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Response.GetNodes Run() {
			// GetNodesDStamp is set from DateTime.Now, the local clock time at which the response
			// is built.
			return new Response.GetNodes(Request.ID, ResponseCode.Success, LocalReplica.GetChildNodes(_path), new Dictionary<string, ResponseCode>()) 
			{GetNodesDStamp = DateTime.Now };

		}
		
	}
}
