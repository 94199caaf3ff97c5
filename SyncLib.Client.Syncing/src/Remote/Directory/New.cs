using System;
using System.Threading.Tasks;
using DaldeNor;
using IO;
using Logging;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;
using Sync.Replica;

namespace SyncLib.Client.Syncing.Remote.Directory
{
    /// <summary>
    /// Created a directory on the local replica
    /// </summary>
    public class New : SyncHandler
    {
        public New(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger)
        {
        }
        
         

        /// <summary>
        /// Order matters here: first check that the remote still exists, then compare against any
        /// local directory, and only then create.
        /// </summary>
        protected override async Task<SyncHandleResult> Handle()
        {
            return await Task.Run<SyncHandleResult>(() =>
            {
                IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

                //Get the File Node for this directory
                IDirectoryNode remoteDirectoryNode = this.nodeCache.GetRemoteDirectory(localPath);
                if(remoteDirectoryNode == null)
                {
                    this.RemoteReplica.TryGetDirectoryNode(localPath, out remoteDirectoryNode);
                }

                //Target directory or file was removed on replica
                if (null == remoteDirectoryNode)
                {
                    this.syncLog.Info("-----> Creating local directory: remote directory does not exist anymore, nothing to do for " + this.CompareEvent.Event.Path);

                    return SyncHandleResult.Success;
                }
                
                //Unchanged, nothing to do
                if (this.LocalReplica.TryGetDirectoryNode(localPath, out IDirectoryNode node) == true)
                {
                    //Custom Equal compares only two way sync fields
                    if (node.Equals(remoteDirectoryNode))
                    {
                        this.syncLog.Info("-----> Creating local directory: local and remote directory node are already the same, nothing to do for " + this.CompareEvent.Event.Path);
                        return SyncHandleResult.Success;
                    }

                    if (!this.CompareEvent.Force)
                    {
                        // The local event is recorded before SetConflict and InvokeOnConflict, so
                        // the conflict handler can find it in the local database.
                        this.CreateLocalEventInLocalDB();
                        this.CompareEvent.SetConflict(new EventConflict(SyncLib.DB.EventType.Add, this.CompareEvent.Event.GetEventType()));
                        InvokeOnConflict(this, SyncHandleEventArgs.GetEventArgs(CompareEvent));
                        syncLog.Info("Conflict creating a local directory:" + this.CompareEvent.Event.Path + " already exists" + Environment.NewLine + "Creating conflict handler");
                        return SyncHandleResult.ConflictRemoteNewDirectoryAlreadyExists;
                    }

                    this.LocalReplica.CreateParentsForNode(remoteDirectoryNode.Path);
                    this.LocalReplica.AddDirectory(remoteDirectoryNode);

                    this.syncLog.Info("-----> Created local directory " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }

                this.LocalReplica.CreateParentsForNode(remoteDirectoryNode.Path);

                this.LocalReplica.AddDirectory(remoteDirectoryNode);

                syncLog.Info("-----> Created local directory " + this.CompareEvent.Event.Path);

                return SyncHandleResult.Success;
            });
        }

        /// <summary>
        /// Writes an Add event for this directory with SyncPathType.LocalChange. Notifications are turned
        /// off during the write and the previous setting is restored afterwards, so the write does
        /// not fire a change notification of its own. If CreateEvent throws, the flag stays off.
        /// </summary>
        public void CreateLocalEventInLocalDB()
        {
            var dbEvent = this.CompareEvent.Event;
            //Creating an event to notify the local replica that something changed.
            IReplicaEvent event_ = new ReplicaEvent(LocalReplica.Root.Path.Absolute,
                dbEvent.Path,
                SyncLib.DB.EventTypeConverter.Convert(dbEvent.GetEventType()),
                SyncLib.DB.SyncPathType.LocalChange,
                dbEvent.GetNodeType()
                );
            var notifyvalue = LocalReplica.ReplicaChanges.NotifyEventChanges;
            LocalReplica.ReplicaChanges.NotifyEventChanges = false;
            //Calling the createevent on local replica with a dir node
            LocalReplica.ReplicaChanges.CreateEvent((event_), SyncLib.DB.EventType.Add, NodeType.Directory);
            // Putting the value back
            LocalReplica.ReplicaChanges.NotifyEventChanges = notifyvalue;
        }
        
        public override string ToString()
        {
            return "Remote Directory New => " + base.ToString();
        }
    }
}
