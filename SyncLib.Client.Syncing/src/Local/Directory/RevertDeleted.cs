/*
 * Brings a local directory back in line with its server copy when a local directory delete is
 * reverted, and the remote directory node decides the outcome. Handle runs on the thread pool. It
 * reads both directory nodes from the shared node cache and asks a replica only when the cache has
 * none. It then takes the first matching case: both gone, remote gone, no local access, equal
 * nodes, local present but different, local absent. Every case returns SyncHandleResult.Success,
 * and failures leave as exceptions, apart from one Forbidden case that the catch resolves.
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
using DaldeNor;
using AccessControl;
using Sync;

namespace SyncLib.Client.Syncing.Local.Directory
{
    public class RevertDeleted : SyncHandler
    {
        public RevertDeleted(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal,
            IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }

        /// <summary>
        /// Each return inside the lambda becomes the task's result. An exception rethrown from the
        /// catch faults the Task.Run task and is raised again at the await, so callers see it as
        /// thrown by Handle.
        /// </summary>
        protected override async Task<SyncHandleResult> Handle()
        {
            return await Task.Run(() =>
            {
                try
                {
                    #region Cached nodes

                    var localPath = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
                    // When the cache yields null, the replica is asked next; the checks below
                    // treat a node that is still null as a directory that does not exist.
                    var localNode = nodeCache.GetLocalDirectory(localPath);
                    if (localNode == null)
                    {
                        LocalReplica.TryGetDirectoryNode(localPath, out localNode);
                    }

                    // The local path object is also the key for the remote lookup, so both sides
                    // are addressed by the same relative path.
                    var remoteNode = nodeCache.GetRemoteDirectory(localPath);
                    if (remoteNode == null)
                    {
                        RemoteReplica.TryGetDirectoryNode(localPath, out remoteNode);
                    }

                    #endregion

                    // Remote absence is tested first, so a missing server directory always wins:
                    // with the local directory present and the remote gone, the local one is
                    // deleted, not restored.
                    if (remoteNode == null)
                    {
                        if (localNode == null)
                        {
                            syncLog.Info("-----> Revert local directory delete, Remote and local directory does not exist " +
                                         $"anymore, nothing to do for {CompareEvent.Event.Path}");
                            return SyncHandleResult.Success; // Both are not here delete is correct
                        }

                        //Remote is not there but local node so delete local and do nothing
                        LocalReplica.Delete(localPath, IO.NodeType.Directory);
                        syncLog.Info("-----> Revert local directory delete, remote directory does not exist anymore, " +
                                     $"delete local directory {CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    // Access is checked before the nodes are compared, so a directory with
                    // AccessType.None is deleted locally even when it matches the remote node.
                    if (LocalReplica.Permissions.HighestAccessType(localPath.ToRelativePath(),SearchOptions.None) == AccessType.None)
                    {
                        //local directory does not have permissions to the directory, delete the local directory
                        LocalReplica.Delete(localPath, IO.NodeType.Directory);
                        syncLog.Info("-----> Revert local directory delete, delte local no access on directory " +
                                     $"{CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    if (remoteNode.Equals(localNode))
                    {
                        syncLog.Info("-----> Revert local directory delete: local and remote directory node are already the same, nothing to do " +
                                     $"for {CompareEvent.Event.Path}");
                        return SyncHandleResult.Success;
                    }

                    // Reached only when the nodes differ. The parents of the remote path are
                    // created before UpdateNode writes the remote node's state over the local
                    // node.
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
                    // The local node is absent while the remote one exists, so the directory is
                    // added from the remote node after its parents are created.
                    LocalReplica.AddDirectory(remoteNode);
                    syncLog.Info("-----> Revert local directory: Create local directory to match server " +
                                 $"{CompareEvent.Event.Path}");

                    return SyncHandleResult.Success;
                }
                catch (Exception ex)
                {
                    Messaging.SyncException syncExcption = null;
                    // The SyncException is recognised either directly or wrapped one level deep as
                    // InnerException; deeper nesting is not unwrapped and goes to the plain
                    // rethrow.
                    if (ex is SyncException)
                    {
                        syncExcption = ex as SyncException;
                    } else if (ex.InnerException != null && ex.InnerException is SyncException)
                    {
                        syncExcption = ex.InnerException as SyncException;
                    }
                    
                    if (syncExcption != null)
                    {
                        // Only Forbidden gets a second chance. Any other code, a non-sync
                        // exception, or Forbidden while local access remains is rethrown with its
                        // original stack through throw.
                        if (syncExcption.Code == ResponseCode.Forbidden)
                        {
                            // We have no permissions for the parent directory, we should delete our local
                            var localPath = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
                            // The path is rebuilt because the try block's variable is out of scope
                            // here. With no local access, the directory is deleted and the failure
                            // turns into Success.
                            if (LocalReplica.Permissions.HighestAccessType(localPath.ToRelativePath(), SearchOptions.None) == AccessType.None)
                            {
                                // local directory does not have permissions to the directory, delete the local directory
                                LocalReplica.Delete(localPath, IO.NodeType.Directory);
                                syncLog.Info("-----> Revert local directory delete, delte local no access on directory " +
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
            return $"Local Directory Revert Delete => {base.ToString()}";
        }
    }
}
