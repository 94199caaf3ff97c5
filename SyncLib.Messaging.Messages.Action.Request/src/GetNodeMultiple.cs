/*
 * Looks up several nodes by relative path in one request, needing read access to every path. The
 * constructor resolves each path and swaps in the archive's stored path where known. Run asks the
 * replica for all nodes at once and converts the problem map, keyed by path objects, into one
 * keyed by relative strings for the response.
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
	public class GetNodeMultiple : SyncAction<Messages.Request.GetNodeMultiple, Response.GetNodes>
	{
		private readonly List<IPath> _Paths = new List<IPath>();
		
		public GetNodeMultiple(ISyncClient pClient, Messages.Request.GetNodeMultiple pRequestMessage) : base(pClient, pRequestMessage) {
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
			// Stops at the first unsafe path and, unlike the multi-path child listing, records
			// nothing in ProblemPaths.
			foreach (var x in _Paths) if (!x.IsSafePath) return false;
			return true;
		}

		protected override PermissionResult Authorize()
		{
			// Starting from Denied means an empty path list is refused; otherwise the first
			// failing permission is returned, or the last path's result when all pass.
			var perm = PermissionResult.Denied;
			foreach (var _path in _Paths)
			{
				perm = LocalReplica.HasAccess(_path, RequiredAccess);
				if (!PermissionHelper.IsRequiredAccess(RequiredAccess, perm)) return perm;
			}
			return perm;
		}

		protected override Response.GetNodes Run()
		{
			List<INodeInfo> nodes;
			Dictionary<IPath, ResponseCode> Problems;
			LocalReplica.GetNodes(_Paths, out nodes, out Problems);
			Dictionary<string, ResponseCode> NewProblems = new Dictionary<string, ResponseCode>();
			foreach (var prob in Problems) NewProblems.Add(prob.Key.Relative, prob.Value);
			return new Response.GetNodes(Request.ID, ResponseCode.Success, nodes, NewProblems) 
			{ GetNodesDStamp = DateTime.Now};
		}
	}
}
