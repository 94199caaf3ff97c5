/*
 * Uploads the changed content of a file on the local replica to the remote replica. The
 * constructor fills TotalDataSize, RemainingDataSize and ETA from the local file node before any
 * work starts, and adds the node to the cache if it had to be read from the replica. Handle then
 * reloads both nodes, checks that the local file can be opened exclusively, and skips files whose
 * nodes already match. Otherwise it sends the data through RemoteReplica.UpdateFile inside an
 * UploadDataMonitor. Its finally block clears the node's Hash and drops the path from
 * BraberiaFileDeltaCache on every exit.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DeltaSync;
using Logging;
using Messaging;
using Messaging.Enum;
using IO;
using DaldeNor;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;
using DeltaSync.DornevioFile;

namespace SyncLib.Client.Syncing.Local.File
{
    /// <summary>
    /// Updated a file on the local replica
    /// </summary>
    public class DataUpdated : UploadDataHandler
    {        
        public ISyncHandler Handler => this;

        public DataUpdated(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal,
            IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger) :
            base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
            try
            {
                //Get the File Node for this file
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);
                // The cache is tried first; only on a miss is the replica asked, and the node it
                // returns is stored in the cache so Handle finds it there.
                IFileNode local_filenode =  this.nodeCache.GetLocalFile(localPath);
                 
                 if(local_filenode != null)
                {
                    //File
                    TotalDataSize = local_filenode.Size;
                }
                else
                {
                        if(this.LocalReplica.TryGetFileNode(localPath, out local_filenode) == true)
                    {
                        this.nodeCache.AddLocal(local_filenode);
                        TotalDataSize = local_filenode.Size;
                        
                    }
                }


                // Nothing has been sent yet, so the remaining amount starts at the full size.
                this.RemainingDataSize = TotalDataSize;

                // Ten minutes is the fallback when no traffic has been measured.
                int timeInSeconds = 600;

                var bwinfo = Connection.ConnectionFactory.GetBandwidthManager().GetBandwidthUsage();
                var totalbytes = bwinfo.Item1;
                var bw = bwinfo.Item2;

                // With measured traffic, the ETA is the size divided by the second item of the
                // bandwidth usage, rounded up: 5,000,000 over 2,000,000 gives 2.5, so 3 seconds. A
                // zero divisor or an out-of-range result throws and lands in the catch.
                if (totalbytes > 0)
                {
                    timeInSeconds = (int)Math.Ceiling(TotalDataSize / (decimal)bw);
                }
                ETA = TimeSpan.FromSeconds(timeInSeconds);

            }
            catch (Exception)
            {
                // Any failure while sizing or estimating still leaves the handler constructed,
                // with a ten-minute ETA.
                ETA = TimeSpan.FromMinutes(10);
                syncLog.Debug("Getting remote file size failed weight temp size is 0");
            }
           

        }

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.IFileNode local_filenode = null;

            try
            {
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);
                                
                //Get the File Node for this file
                local_filenode = nodeCache.GetLocalFile(localPath);
                // The cache is tried first, then the replica; the remote node below is looked up
                // the same way.
                if(local_filenode == null)
                {
                    this.LocalReplica.TryGetFileNode(localPath, out local_filenode);
                }

                IFileNode remote_filenode = this.nodeCache.GetRemoteFile(localPath);
                if(remote_filenode == null)
                {
                    this.RemoteReplica.TryGetFileNode(localPath, out remote_filenode);
                }

                //Target directory or file was removed on replica
                if (null == local_filenode)
                {
                    // The file vanished locally after the event was recorded, so there is nothing
                    // to upload and the event counts as done.
                    this.syncLog.Info("-----> Updating remote file: local file does not exist anymore, nothing to do for " + localPath.Relative);
                    return SyncHandleResult.Success;
                }

                try
                {
                    // The file is opened with FileShare.None and closed at once only to test that
                    // no other process holds it. Either failure kind becomes a TargetLocked
                    // SyncException.
                    using (var file = new FileStream(local_filenode.Path.Absolute, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                    }
                }
                catch (IOException e)
                {
                    throw new SyncException(ResponseCode.SynchronizationConflictTargetLocked, e.Message);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new SyncException(ResponseCode.SynchronizationConflictTargetLocked, e.Message);
                }

                TotalDataSize = local_filenode.Size;

                //File already exists remote
                if (null != remote_filenode)
                {
                    // The hash is computed before comparing so that Equals sees it; on a match it
                    // is cleared again before returning.
                    if (string.IsNullOrEmpty(local_filenode.Hash))
                    {
                        local_filenode.Hash = HashCalculator.CalculateHashForFile(local_filenode.Path.Absolute);
                    }

                    //Unchanged, nothing to do
                    //Custom Equal compares only two way sync fields
                    if (local_filenode.Equals(remote_filenode))
                    {
                        this.syncLog.Info("-----> Updating remote file: local and remote file node are already the same, nothing to do for " + localPath.Relative);
                        local_filenode.Hash = String.Empty;
                        return SyncHandleResult.Success;
                    }
                }
                                
                // The full-sync configuration decides from the path and both sizes whether the
                // rsync route applies; it is asked only when a remote file exists.
                var config = RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.FULL_SYNC_SCENARIO);
                if (null != remote_filenode && config.RequiresRsync(local_filenode.Path.Absolute, local_filenode.Size, remote_filenode.Size)) //RSync only applicable to Update sync action
                {
                    this.syncLog.Info("-----> Updating remote file data " + this.CompareEvent.Event.Path);
                    using (new UploadDataMonitor(this.SyncId, local_filenode.Size))
                    {
                        //Sync to remote replica
                        await this.RemoteReplica.UpdateFile(local_filenode, this.LocalReplica);
                    }

                    // Progress is marked complete only on this branch.
                    this.ProcessedDataSize = this.TotalDataSize;
                    this.RemainingDataSize = 0;
                }
                else
                {
                    this.syncLog.Info("-----> Updating remote file data " + this.CompareEvent.Event.Path);
                    using (new UploadDataMonitor(this.SyncId, local_filenode.Size))
                    {
                        // On this branch the hash is always recomputed from disk right before the
                        // upload, even if it was computed above, and is cleared once the upload
                        // returns.
                        local_filenode.Hash = HashCalculator.CalculateHashForFile(local_filenode.Path.Absolute);
                        //Sync to remote replica
                        await this.RemoteReplica.UpdateFile(local_filenode, this.LocalReplica);
                        local_filenode.Hash = String.Empty;
                    }
                }

                this.syncLog.Info("-----> Updated remote file data " + this.CompareEvent.Event.Path);

                local_filenode.Hash = string.Empty;
                return SyncHandleResult.Success;
            }
            catch (Exception ex)
            {
                this.syncLog.Error("Local data update failed", ex);
                // A bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
            finally
            {
                if (local_filenode != null)
                {
                    local_filenode.Hash = String.Empty;
                }

                // The delta cache entry for this path is removed whatever the outcome, so no entry
                // for it outlives the attempt.
                BraberiaFileDeltaCache.Instance.RemoveFromCache(this.CompareEvent.Event.Path);
            }
        }

        public override string ToString()
        {
            return "Local File Data Updated => " + base.ToString();
        }
    }
}
