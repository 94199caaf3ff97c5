/*
 * Brings a file that appeared on the remote replica down to the local replica. Handle looks both
 * file nodes up in the node cache, falling back to each replica, and ends with Success when the
 * remote file no longer exists. If a local file is already there, any missing hashes are filled in
 * and the nodes are compared. A match needs no download; otherwise the local file is updated from
 * the remote node. Without a local file, parent directories are created and the file is added. The
 * finally block clears both nodes' Hash on every exit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Messaging;
using Messaging.Enum;
using SyncLib.Client.Indexing;
using Sync.Replica;
using DaldeNor;
using IO;
using DeltaSync;
using System.Collections.Generic;

namespace SyncLib.Client.Syncing.Remote.File
{
    /// <summary>
    /// Created a file on the local replica
    /// </summary>
    public partial class New : DownloadDataHandler
    {
        /// <summary>
        /// The transfer type passed to LocalReplica.UpdateFile and to LocalReplica.AddFile for the
        /// downloads this handler starts.
        /// </summary>
        readonly Sync.Messaging.Enum.TransferType _transferType;

        public ISyncHandler Handler => this;

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.IFileNode local_filenode = null;
            IO.IFileNode remote_filenode = null;
            
            try
            {
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

                //Get the File Node for this file (local)
                local_filenode = this.nodeCache.GetLocalFile(localPath);
                if(local_filenode == null)
                {
                    this.LocalReplica.TryGetFileNode(localPath, out local_filenode);
                }

                //Get the File Node for the file from remote                
                remote_filenode = this.nodeCache.GetRemoteFile(localPath);
                if(remote_filenode == null)
                {
                    this.RemoteReplica.TryGetFileNode(localPath, out remote_filenode);
                }

                //Target directory or file was removed on replica
                if (null == remote_filenode)
                {
                    this.syncLog.Info("-----> Creating local file: remote file does not exist anymore, nothing to do for " + this.CompareEvent.Event.Path);
                    // A remote file that is gone since the event was recorded leaves nothing to
                    // download.
                    return SyncHandleResult.Success;
                }

                //File already exists locally
                if (null != local_filenode)
                {
                    // Progress is sized from the remote file, since that is the data being
                    // transferred.
                    this.TotalDataSize = remote_filenode.Size;

                    var calculatelocal = string.IsNullOrEmpty(local_filenode.Hash);
                    if (calculatelocal)
                    {
                        // The replica hashes a one-item list; an empty result, a null entry or a
                        // null Hash each leave Hash as an empty string instead of null.
                        local_filenode.Hash = (await this.LocalReplica.CalculateFileHash(new List<IO.Path.IPath>() { local_filenode.Path })).FirstOrDefault()?.Hash ?? String.Empty;
                    }

                    var calculateremote = string.IsNullOrEmpty(remote_filenode.Hash);
                    if (calculateremote)
                    {
                        // The remote node is filled the same way, hashed by the remote replica, so
                        // both hashes are in place before Equals runs.
                        remote_filenode.Hash = (await this.RemoteReplica.CalculateFileHash(new List<IO.Path.IPath>() { remote_filenode.Path })).FirstOrDefault()?.Hash ?? String.Empty;
                    }

                    //Identical file already exists locally, dont bother
                    if(local_filenode.Equals(remote_filenode))
                    {                        
                        this.syncLog.Info("-----> Creating local file: local and remote file node are already the same, nothing to do for " + this.CompareEvent.Event.Path);
                        return SyncHandleResult.Success;
                    }

                    syncLog.Info("-----> Remote.File.New handler: file already exists locally, updating local file data for " + this.CompareEvent.Event.Path);

                    // Parent directories are created first so the update has a directory chain to
                    // write into.
                    this.LocalReplica.CreateParentsForNode(remote_filenode.Path);

                    await this.LocalReplica.UpdateFile(remote_filenode, _transferType, this.RemoteReplica);

                    syncLog.Info("-----> Updated local file data for " + this.CompareEvent.Event.Path);

                    return SyncHandleResult.Success;
                }

                syncLog.Info("-----> Creating local file " + this.CompareEvent.Event.Path);
                this.LocalReplica.CreateParentsForNode(remote_filenode.Path);

                // AddFile receives the remote node, the transfer type and the remote replica to
                // download from.
                await this.LocalReplica.AddFile(remote_filenode, _transferType, this.RemoteReplica);

                syncLog.Info("-----> Created local file " + this.CompareEvent.Event.Path);

                return SyncHandleResult.Success;
            }
            finally
            {
                // Hashes computed above are cleared here whatever the outcome, so none stays on
                // the nodes after the call.
                if (local_filenode != null)
                {
                    local_filenode.Hash = String.Empty;
                }

                if (remote_filenode != null)
                {
                    remote_filenode.Hash = String.Empty;
                }
            }   
        }

        public override string ToString()
        {
            return "Remote File New => " + base.ToString();
        }
    }
}
