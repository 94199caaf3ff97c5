/*
 * Returns the delta of a local file against a signature the client sends, split into chunks that
 * the client fetches one part per request. Part 0 computes the delta and caches it under a key
 * made from the client's Unique value and the relative path. Later parts read that cached delta,
 * and sending the last part removes it from the cache.
 */
using Logging;
using Messaging.Action;
using Messaging.Enum;
using Messaging.Message;
using Messaging.Response;
using DornevioLibrsync.DornevioFile;
using SyncLib.Exceptions;
using Messaging.Client;
using Messaging.Tasks;
using System;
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
	public class GetFileDelta : SyncAction<Messages.Request.GetFileDelta, Messages.Response.GetFileDelta>
	{
		private readonly IPath _path;

		public GetFileDelta(ISyncClient pClient, Messages.Request.GetFileDelta pRequestMessage) : base(pClient, pRequestMessage) {
			RequiredAccess = AccessType.Read;
			_path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);
			if (LocalReplica.Archive.TryGetNode(_path, out INodeInfo n)) {
				    _path = n.Path;
			}
		}
		
		protected override PermissionResult Authorize() {
			return LocalReplica.HasAccess(_path, RequiredAccess);
		}

		protected override bool CheckSafePath()
		{
			return _path.IsSafePath;
		}

		protected override Messages.Response.GetFileDelta Run() {
			int part = Request.Part;
			int chunkSize = Request.ChunkSize;
			if (part < 0) throw new ArgumentOutOfRangeException(nameof(Request.Part));
			if (chunkSize <= 0) throw new ArgumentOutOfRangeException(nameof(Request.ChunkSize));
			BraberiaFileDelta delta = new BraberiaFileDelta();
			// Prefixing the client's id keeps two clients that ask for the same path from sharing
			// one cached delta.
			string cacheKey = Client.Unique.ToString("N") + "|" + Request.RelativePath;
			// A part 0 request always recomputes, dropping any older entry first; a later part
			// with no cached entry also recomputes.
			if (part == 0 || !BraberiaFileDeltaCache.Instance.Contains(cacheKey))
			{
				if (BraberiaFileDeltaCache.Instance.Contains(cacheKey))
				{
					BraberiaFileDeltaCache.Instance.RemoveFromCache(cacheKey);
				}
				delta = LocalReplica.GetFileDelta(_path, new BraberiaFileSignature(Request.Signature));
				BraberiaFileDeltaCache.Instance.AddToCache(cacheKey, delta);
			}
			else
			{
				delta = BraberiaFileDeltaCache.Instance.GetDelta(cacheKey);
			}
			// Example: a 2500-byte delta with Size 2500 and chunkSize 1000 gives 3 parts. Part 0
			// copies 1000 bytes from offset 0, and part 2 finds 3000 > 2500 and copies 2500 % 1000
			// = 500 bytes from offset 2000.
			int parts = (int)Math.Ceiling((double)delta.Delta.Length / (double)chunkSize);
			if (part > 0 && part >= parts) throw new ArgumentOutOfRangeException(nameof(Request.Part));
			long bytesLeft = (((part + 1L) * chunkSize) > delta.Size) ? (delta.Size % chunkSize) : chunkSize;
			byte[] deltaPart = new byte[bytesLeft];
			Array.Copy(delta.Delta, (long)part * chunkSize, deltaPart, 0, bytesLeft);
			if (part == parts - 1)
			{
				BraberiaFileDeltaCache.Instance.RemoveFromCache(cacheKey);
			}
			return new Messages.Response.GetFileDelta(Request.ID, deltaPart, parts, ResponseCode.Success);
		}
	}
}
