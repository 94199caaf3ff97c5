/*
 * Applies a remote file deletion to the local replica. The event's relative path is turned into a
 * local path, and the file is deleted if the replica finds a file node there. A file already
 * missing is only logged, so repeating the deletion still succeeds.
 */
using IO;
using DaldeNor;
using SyncLib.Client.Replica;
using System;
using System.Threading.Tasks;
using Logging;

namespace SyncLib.Client.Syncing.Remote.File
{
    public class Deleted
        : SyncHandler
    {
        #region constructor

        public Deleted(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
        : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        #endregion constructor

        protected override async Task<SyncHandleResult> Handle()
        {
            // Runs on the thread pool. An exception from the path factory or from Delete surfaces
            // through the awaited task instead of a result.
            return await Task.Run(() =>
            {
                var path = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
                // The lookup is for a file node only, so a path that the replica does not report
                // as a file is treated as missing.
                if (!LocalReplica.TryGetFileNode(path, out var fileFromFs) )
                {
                    syncLog.Info($"-----> Delete local file: file does not exist locally, nothing to do for  {CompareEvent.Event.Path}");
                }
                else
                {
                    LocalReplica.Delete(path, NodeType.File);
                    syncLog.Info($"-----> Deleted local file {CompareEvent.Event.Path}");
                }
                // Both branches report Success.
                return SyncHandleResult.Success;
            });
        }

        public override string ToString()
        {
            return $"Remote File Deleted => {base.ToString()}";
        }
    }
}
