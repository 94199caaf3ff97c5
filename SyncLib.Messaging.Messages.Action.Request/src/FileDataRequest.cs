/*
 * Serves a byte range of a stored file to the requesting client and reports the transfer as
 * download progress. The constructor looks the file node up in the archive, keeps it for Run and
 * takes its stored path. Run reads the range from StartByte to StopByte through the replica.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using SyncLib.Syncing;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class FileDataRequest : SyncAction<Messages.Request.FileDataRequest, Messages.Response.FileDataRequest>
	{
		private readonly IPath _path;

		private readonly IFileNode _fileNode;

		public FileDataRequest(ISyncClient pClient, Messages.Request.FileDataRequest pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			if (LocalReplica.Archive.TryGetFileNode(_path, out _fileNode)) {
				_path = _fileNode.Path;
			}
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Messages.Response.FileDataRequest Run() {
			var resp = new Messages.Response.FileDataRequest(Request.ID, ResponseCode.Success,
														LocalReplica.GetFile(_fileNode, Request.StartByte, Request.StopByte));

			// Progress is reported after the response is built, using the request's own relative
			// path and ProcessedBytes.
			SyncProgressDelegator.Instance.SendProgressToHandler(SyncDataDirection.itemDownload, Request.RelativePath, Request.ProcessedBytes);
			return resp;
		}
	}
}
