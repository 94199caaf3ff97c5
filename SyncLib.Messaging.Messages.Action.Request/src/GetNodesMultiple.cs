/*
 * Lists the children of several directory paths in one request, needing read access to each. Paths
 * are resolved at construction as in the single-path listing. The safety check walks every path
 * and records each unsafe one, and Run passes the whole list to the replica and returns the
 * combined children with an empty problem map.
 */
using Logging;
using Messaging.Action;
using Messaging.Message;
using Messaging.Response;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
using System.Collections.Generic;
using System;
using Messaging.Enum;
using Messaging.Request;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using SyncLib.Utilities;
using SyncLib.Utils;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class GetNodesMultiple : SyncAction<Messages.Request.GetNodesMultiple, Response.GetNodes>
	{

		private readonly List<IPath> _Paths = new List<IPath>();

		public GetNodesMultiple(ISyncClient pClient, Messages.Request.GetNodesMultiple pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			foreach (var p in Request.RelativePaths) {
				var path = LocalReplica.PathFactory.CreateFromRelativePath(p);
				if (LocalReplica.Archive.TryGetNode(path, out INodeInfo n)) {
					path = n.Path;
				}
				_Paths.Add(path);
			}
		}

		protected override bool CheckSafePath() {
			var result = true;
			// Every path is checked rather than stopping at the first, so ProblemPaths names each
			// bad one; two unsafe paths with the same relative string would make Add throw.
			foreach (var x in _Paths) {
				if (!x.IsSafePath)
				{
					result = false;
					ProblemPaths.Add(x.Relative, ResponseCode.BadPath);
				}
			}
			return result;
		}

		protected override PermissionResult Authorize() {
			var perm = PermissionResult.Denied;
			foreach(var _path in _Paths)
			{
				perm = LocalReplica.HasAccess(_path, RequiredAccess);
				if (!PermissionHelper.IsRequiredAccess(RequiredAccess, perm)) return perm;
			}
			return perm;
		}

		protected override Response.GetNodes Run() {
			return new Response.GetNodes(Request.ID, ResponseCode.Success, LocalReplica.GetChildNodes(_Paths), new Dictionary<string, ResponseCode>())
			{GetNodesDStamp = DateTime.Now};

		}
	}
}
