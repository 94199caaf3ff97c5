using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DaldeNor;
using Logging;
using Sync;
using Sync.Messaging.Enum;
using SyncLib.Client.Replica;

namespace SyncLib.Client.Syncing.Remote.File
{
    // Added: the halves of the two remote file handlers the tree lacks. SyncHandlerFactory builds every handler
    // with the six-argument constructor; the transfer type is the one the server gave the running sync (the
    // Sync registered in SyncManager under the remote replica's sync id), Binary when none is registered.

    public partial class New
    {
        public New(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
            _transferType = TransferTypes.Of(pRemote);
        }
    }

    /// <summary>
    /// A file's data changed on the remote side: the local copy is replaced by the remote one (downloaded as New
    /// does when the file already exists locally), or added when it is missing locally.
    /// </summary>
    public partial class DataUpdated
    {
        public DataUpdated(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
            _transferType = TransferTypes.Of(pRemote);
        }

        protected override async Task<SyncHandleResult> Handle()
        {
            var watch = Stopwatch.StartNew();
            IO.Path.IPath path = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);
            IO.IFileNode remote = this.nodeCache.GetRemoteFile(path);
            if (remote == null)
                this.RemoteReplica.TryGetFileNode(path, out remote);
            if (remote == null)
            {
                this.syncLog?.Info("-----> Updating local file: remote file does not exist anymore, nothing to do for " + this.CompareEvent.Event.Path);
                return SyncHandleResult.Success;
            }
            IO.IFileNode local = this.nodeCache.GetLocalFile(path);
            if (local == null)
                this.LocalReplica.TryGetFileNode(path, out local);

            this.TotalDataSize = remote.Size;
            this.LocalReplica.CreateParentsForNode(remote.Path);
            if (local == null)
                await this.LocalReplica.AddFile(remote, _transferType, this.RemoteReplica);
            else
                await this.LocalReplica.UpdateFile(remote, _transferType, this.RemoteReplica);
            this.syncLog?.Info("-----> Updated local file data for " + this.CompareEvent.Event.Path);

            lock (_LastHandleCompletionTimes)
            {
                _LastHandleCompletionTimes.Add(watch.Elapsed);
                _AvgCompletionTime = TimeSpan.FromTicks((long)_LastHandleCompletionTimes.Average(t => t.Ticks));
            }
            return SyncHandleResult.Success;
        }
    }

    internal static class TransferTypes
    {
        internal static TransferType Of(IClientRemoteReplica remote)
        {
            var syncId = (remote as Sync.Replica.RemoteReplica)?.SyncID;
            ISync sync = syncId == null ? null : Singleton<SyncManager>.Instance.Get(syncId.Value);
            return sync?.TransferType ?? TransferType.Binary;
        }
    }
}
