/*
 * Reconciles a local directory with its server copy when a new local directory is reverted, using
 * the same decision ladder as RevertDeleted but deriving from UploadDataHandler. Handle runs on
 * the thread pool, takes both directory nodes from the node cache, and falls back to the replicas
 * for misses. The first matching case wins: both gone, remote gone, no local access, equal nodes,
 * local different, local absent. All handled cases report SyncHandleResult.Success, and everything
 * else propagates as an exception, except a Forbidden SyncException on a directory without local
 * access.
 */
using DB.Data.Connection;
using Logging;
using IO;
using IO.Path;
using Messaging;
using Messaging.Enum;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using Sync.Replica;
using Sync.Utilities;
using System;
using System.Threading.Tasks;
using AccessControl;
using DaldeNor;
using Sync;

namespace SyncLib.Client.Syncing.Local.Directory
{
    public class RevertNew : UploadDataHandler
    {
        public RevertNew(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal,
            IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        /// <summary>
        /// Work runs inside Task.Run and the result is awaited. A returned value becomes the
        /// handler result, and a rethrown exception surfaces at the await with its stack kept.
        /// </summary>
        protected override async Task<SyncHandleResult> Handle()
        {
            return await Task.Run(() =>
            {
                try
                {
                    #region Cached nodes

                    var localPath = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
                    // A null from the cache triggers the replica lookup. A node that is still null
                    // afterwards counts as missing in every check below.
                    var localNode = nodeCache.GetLocalDirectory(localPath);
                    if (localNode == null)
                    {
                        LocalReplica.TryGetDirectoryNode(localPath, out localNode);
                    }

                    // The remote cache is queried with the local path object, since both sides
                    // share the same relative path.
                    var remoteNode = nodeCache.GetRemoteDirectory(localPath);
                    if (remoteNode == null)
                    {
                        RemoteReplica.TryGetDirectoryNode(localPath, out remoteNode);
                    }

                    #endregion

                    // With the remote directory gone, the new local directory is removed. If the
                    // local directory is missing too, nothing is done and the result is still
                    // Success.
                    if (remoteNode == null)
                    {
                        if (localNode == null)
                        {
                            syncLog.Info("-----> Revert local directory new, Remote and local directory does not exist " +
                                         $"anymore, nothing to do for {CompareEvent.Event.Path}");
                            return SyncHandleResult.Success; // Both are not here delete is correct
                        }

                        //Remote is not there but local node so delete local and do nothing
                        LocalReplica.Delete(localPath, IO.NodeType.Directory);
                        syncLog.Info("-----> Revert local directory new, remote directory does not exist anymore, " +
                                     $"delete local directory {CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    // The access check comes before the equality test, so a local directory with
                    // AccessType.None is removed regardless of how it compares to the remote node.
                    if (LocalReplica.Permissions.HighestAccessType(localPath.ToRelativePath(), SearchOptions.None) == AccessType.None)
                    {
                        //local directory does not have permissions to the directory, delete the local directory
                        LocalReplica.Delete(localPath, IO.NodeType.Directory);
                        syncLog.Info("-----> Revert local directory delnewete, delte local no access on directory " +
                                     $"{CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    if (remoteNode.Equals(localNode))
                    {
                        syncLog.Info("-----> Revert local directory new: local and remote directory node are already the same, nothing to do " +
                                     $"for {CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    // Reached only when the nodes differ. Parents for the remote path are created
                    // first, then UpdateNode applies the remote node to the existing local
                    // directory.
                    if (localNode != null)
                    {
                        // The local directory node is not the same like remote, update the local node
                        LocalReplica.CreateParentsForNode(remoteNode.Path);
                        LocalReplica.UpdateNode(remoteNode);
                        syncLog.Info($"-----> Restore local directory to server version {CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    // We have no local nod on server, local deleted, create local directory according to remote
                    LocalReplica.CreateParentsForNode(remoteNode.Path);
                    // The remote exists and the local is absent, so the directory is created from
                    // the remote node once its parents are in place.
                    LocalReplica.AddDirectory(remoteNode);
                    syncLog.Info("-----> Revert local directory: Create local directory to match server " +
                                 $"{CompareEvent.Event.Path}");

                    return SyncHandleResult.Success;
                }
                catch (Exception ex)
                {
                    Messaging.SyncException syncExcption = null;
                    // Accepts the SyncException itself or one found directly as InnerException; an
                    // exception nested any deeper is rethrown as it is.
                    if (ex is SyncException)
                    {
                        syncExcption = ex as SyncException;
                    } else if (ex.InnerException != null && ex.InnerException is SyncException)
                    {
                        syncExcption = ex.InnerException as SyncException;
                    }
                    
                    if (syncExcption != null)
                    {
                        // A Forbidden code leads to a fresh access check on the path; other codes
                        // and other exception types are rethrown untouched.
                        if (syncExcption.Code == ResponseCode.Forbidden)
                        {
                            // We have no permissions for the parent directory, we should delete our local
                            var localPath = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
                            // The path is recomputed because the try block's local is not in
                            // scope. With AccessType.None the directory is deleted and the handler
                            // reports Success instead of failing.
                            if (LocalReplica.Permissions.HighestAccessType(localPath.ToRelativePath(), SearchOptions.None) == AccessType.None)
                            {
                                // local directory does not have permissions to the directory, delete the local directory
                                LocalReplica.Delete(localPath, IO.NodeType.Directory);
                                syncLog.Info("-----> Revert local directory new, delte local no access on directory " +
                                             $"{CompareEvent.Event.Path}");
                                return SyncHandleResult.Success;
                            }
                            
                            throw;
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        public override string ToString()
        {
            return $"Local Directory Revert New => {base.ToString()}";
        }
    }
}
