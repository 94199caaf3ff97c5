/*
 * Uploads a file created on the local replica to the remote replica. The constructor sizes the job
 * and estimates its ETA the same way as the file data-update handler, caching the local node if it
 * had to be read from the replica. Handle reloads the local node, looks the remote node up in the
 * node cache only, and checks that the local file can be opened exclusively. A cached remote node
 * leads to a comparison and, if the two differ, an update; without one the file is hashed and
 * added remotely. The local node's Hash is cleared in finally on every exit.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Sync.Replica;
using Messaging;
using Messaging.Enum;
using Sync.Utilities;
using IO;
using DaldeNor;
using Logging;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;
using DeltaSync.DornevioFile;

namespace SyncLib.Client.Syncing.Local.File
{
    /// <summary>
    /// Created a file on the local replica
    /// </summary>
    public class New : UploadDataHandler
    {        
        public ISyncHandler Handler => this;

        public New(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger) :
            base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
            try
            {
                //Get the File Node for this file
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);
                // A cache miss falls back to the replica, and the node it returns is cached so the
                // lookup in Handle hits.
                IFileNode local_filenode = this.nodeCache.GetLocalFile(localPath);

                if(local_filenode != null)
                {
                    TotalDataSize = local_filenode.Size;
                }
                else               
                {
                    IO.Path.IPath path = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);

                    if (LocalReplica.TryGetFileNode(path, out local_filenode))
                    {
                        nodeCache.AddLocal(local_filenode);
                        TotalDataSize = local_filenode.Size;

                    }
                }
                
                RemainingDataSize = TotalDataSize;

                int timeInSeconds = 600;

                var bwinfo = Connection.ConnectionFactory.GetBandwidthManager().GetBandwidthUsage();
                var totalbytes = bwinfo.Item1;
                var bw = bwinfo.Item2;

                // The ETA in seconds is the size divided by the second bandwidth item, rounded up:
                // 1,500 over 1,000 gives 2. A zero divisor throws, and the catch below sets ten
                // minutes.
                if (totalbytes > 0)
                {
                    timeInSeconds = (int)Math.Ceiling(TotalDataSize / (decimal)bw);
                }
                ETA = TimeSpan.FromSeconds(timeInSeconds);

            }
            catch (Exception)
            {
                // Any failure while sizing or estimating is caught, so construction still
                // succeeds.
                ETA = TimeSpan.FromMinutes(10);
                syncLog.Debug("Getting remote file size failed weight temp size is 0");
            }
          
        }

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.IFileNode localFileNode = null;

            try
            {
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

                localFileNode = this.nodeCache.GetLocalFile(localPath);
                if(localFileNode == null)
                {
                    this.LocalReplica.TryGetFileNode(localPath, out localFileNode);
                }

                // Unlike the local node, the remote node is not fetched from the remote replica on
                // a cache miss, so an uncached remote file is treated as absent and is added.
                IFileNode remoteFileNode = this.nodeCache.GetRemoteFile(localPath);

                //Target directory or file was removed on replica
                if (null == localFileNode)
                {
                    // Nothing is uploaded when the local file is gone; the event counts as done.
                    this.syncLog.Info("-----> Creating remote file: local file does not exist anymore, nothing to do for " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }

                try
                {
                    // The stream is opened with FileShare.None and closed at once only to test for
                    // exclusive access; a file held by another process surfaces as a TargetLocked
                    // SyncException.
                    using (var file = new FileStream(localFileNode.Path.Absolute, FileMode.Open, FileAccess.Read, FileShare.None))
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

                if (null != remoteFileNode)
                {
                    this.TotalDataSize = localFileNode.Size;
                    
                    //Custom Equal compares only two way sync fields
                    if (localFileNode.Equals(remoteFileNode))
                    {
                        // Equals runs before any hash is computed here, so it sees whatever Hash
                        // the node already holds.
                        this.syncLog.Info("-----> Creating remote file: local and remote file node are already the same, nothing to do for " + this.CompareEvent.Event.Path);
                        return SyncHandleResult.Success;
                    }

                    this.syncLog.Info("-----> Local.File.New handler: file already exists remote, updating remote file data for " + this.CompareEvent.Event.Path);
                    
                    // A differing remote file is updated rather than added. Unlike the add below,
                    // this upload is not wrapped in an UploadDataMonitor, and TotalDataSize is the
                    // only progress value set.
                    localFileNode.Hash = HashCalculator.CalculateHashForFile(localFileNode.Path.Absolute);
                    //Sync to remote replica
                    await this.RemoteReplica.UpdateFile(localFileNode, this.LocalReplica);

                    this.syncLog.Info("-----> Updated remote file data for " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }
                
                this.syncLog.Info("-----> Creating remote file " + this.CompareEvent.Event.Path);

                //Else create new file
                localFileNode.Hash = HashCalculator.CalculateHashForFile(localFileNode.Path.Absolute);
                // An UploadDataMonitor for this sync id and the file's size is open while AddFile
                // runs.
                using (new UploadDataMonitor(this.SyncId, localFileNode.Size))
                {
                    //Sync to remote replica
                    await this.RemoteReplica.AddFile(localFileNode, this.LocalReplica);
                }

                this.syncLog.Info("-----> Created remote file " + this.CompareEvent.Event.Path);
                return SyncHandleResult.Success;
            }
            finally
            {
                // There is no catch here: failures propagate to the caller, and only the hash is
                // reset.
                if(localFileNode != null)
                {
                    localFileNode.Hash = String.Empty;
                }
            }
        }

        public override string ToString()
        {
            return "Local File New => " + base.ToString();
        }
    }
}
