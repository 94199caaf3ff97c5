/*
 * Answers a request to hash one file in the local replica, needing only read access. The
 * constructor resolves the request's relative path and swaps in the archive's stored path when the
 * node is known. Run passes that path to the replica's hashing and returns the resulting file node
 * in a success response.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.Exceptions;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Utils;
using System.IO;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class CalculateFileHash : SyncAction<Messages.Request.CalculateFileHash, Messages.Response.CalculateFileHash>
	{
		private readonly IPath _path;

		public CalculateFileHash(ISyncClient pClient, Messages.Request.CalculateFileHash pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			// Preferring the stored path keeps the letter case the archive already holds.
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n)) {
				_path = n.Path;
			}
		}

		protected override bool CheckSafePath() {
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Messages.Response.CalculateFileHash Run()
		{
			var fileNode = LocalReplica.CalculateFileHash(_path);
			return new Messages.Response.CalculateFileHash(Request.ID, ResponseCode.Success,
														fileNode);
		}
	}
}
