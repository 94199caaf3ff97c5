/*
 * Returns a file's signature in chunks, one part per request. Part 0 computes the signature from
 * the local file and caches it under the request's relative path. Later parts read the cached
 * signature, and sending the last part removes it. Each response carries the chunk and the total
 * number of parts so the client knows when to stop.
 */
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using DornevioLibrsync.DornevioFile;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.FileData;
using SyncLib.IO;
using SyncLib.IO.Path;
using SyncLib.IO.Session;
using SyncLib.Replica;
using System;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class GetFileSignature : SyncAction<Messages.Request.GetFileSignature, Messages.Response.GetFileSignature>
	{
		private readonly IPath _path;
		private readonly IIdentifiable _identifier;

		public GetFileSignature(ISyncClient pClient, Messages.Request.GetFileSignature pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n)) {
				_path = n.Path;
			};
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override Messages.Response.GetFileSignature Run() {
			int part = Request.Part;
			int chunkSize = Request.ChunkSize;
			if (part < 0) throw new ArgumentOutOfRangeException(nameof(Request.Part));
			if (chunkSize <= 0) throw new ArgumentOutOfRangeException(nameof(Request.ChunkSize));
			BraberiaFileSignature signature = new BraberiaFileSignature();
			// The cache key is the relative path alone, unlike the delta actions, which prefix the
			// client's id; a part 0 request always replaces any cached entry.
			if (part == 0 || !BraberiaFileSignatureCache.Instance.Contains(Request.RelativePath))
			{
				if (BraberiaFileSignatureCache.Instance.Contains(Request.RelativePath))
				{
					BraberiaFileSignatureCache.Instance.RemoveFromCache(Request.RelativePath);
				}
				signature = LocalReplica.GetFileSignature(_path);
				BraberiaFileSignatureCache.Instance.AddToCache(Request.RelativePath, signature);
			}
			else
			{
				signature = BraberiaFileSignatureCache.Instance.GetSignature(Request.RelativePath);
			}
			// Example: a 700-byte signature with Size 700 and chunkSize 256 gives ceil(2.73) = 3
			// parts. Parts 0 and 1 copy 256 bytes each, and part 2 copies 700 % 256 = 188 bytes
			// from offset 512 and then clears the cache entry.
			int parts = (int)Math.Ceiling((double)signature.Signature.Length / (double)chunkSize);
			if (part > 0 && part >= parts) throw new ArgumentOutOfRangeException(nameof(Request.Part));
			long bytesLeft = (((part + 1L) * chunkSize) > signature.Size) ? (signature.Size % chunkSize) : chunkSize;
			byte[] signaturePart = new byte[bytesLeft];
			Array.Copy(signature.Signature, (long)part * chunkSize, signaturePart, 0, bytesLeft);
			if (part == parts - 1)
			{
				BraberiaFileSignatureCache.Instance.RemoveFromCache(Request.RelativePath);
			}
			return new Messages.Response.GetFileSignature(Request.ID, signaturePart, parts, ResponseCode.Success);
		}
	}
}
