using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.Replica;
using System.Collections.Generic;

namespace SyncLib.Messaging.Messages.Action.Request
{
	/// <summary>
	/// Reindexes several paths in one request. The paths are built in Run and are not resolved to
	/// their stored casing.
	/// </summary>
	public class ReindexPaths : SyncAction<Messages.Request.ReindexPaths, ACK>
	{
		public ReindexPaths(ISyncClient pClient, Messages.Request.ReindexPaths pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
		}

		protected override PermissionResult Authorize()
		{
			// As in ReindexPath, any read access on the replica is enough, and the base
			// CheckSafePath default applies.
			return LocalReplica.HasAnyAccess(RequiredAccess);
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
