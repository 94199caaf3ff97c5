/*
 * Handles a request to reindex several relative paths in the local replica, requiring read access.
 * Each path is checked for safety and access before all of them are reindexed in one call and a
 * success ACK is returned.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.Replica;
using SyncLib.Utilities;
using System.Collections.Generic;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class ReindexPaths : SyncAction<Messages.Request.ReindexPaths, ACK>
	{
		public ReindexPaths(ISyncClient pClient, Messages.Request.ReindexPaths pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
		}

		protected override bool CheckSafePath()
		{
			// The loop does not stop at the first bad path, so every unsafe path is recorded in
			// ProblemPaths with BadPath.
			var result = true;
			foreach (var s in Request.RelativePaths)
			{
				if (!LocalReplica.PathFactory.CreateFromRelativePath(s).IsSafePath)
				{
					result = false;
					ProblemPaths.Add(s, ResponseCode.BadPath);
				}
			}
			return result;
		}

		protected override PermissionResult Authorize()
		{
			// With no paths the loop never runs, so Denied is returned.
			var perm = PermissionResult.Denied;
			foreach (var s in Request.RelativePaths)
			{
				perm = LocalReplica.HasAccess(LocalReplica.PathFactory.CreateFromRelativePath(s), RequiredAccess);
				// The first path lacking the required access ends the check with its result.
				// Otherwise the last path's result is returned.
				if (!PermissionHelper.IsRequiredAccess(RequiredAccess, perm)) return perm;
			}
			return perm;
		}

		protected override ACK Run() {
			var _paths = new List<IPath>();
			foreach (var s in Request.RelativePaths)
			{
				_paths.Add(LocalReplica.PathFactory.CreateFromRelativePath(s));
			}

			LocalReplica.ReindexPaths(_paths);
			return new ACK(Request.ID, ResponseCode.Success);
		}
	}
}
