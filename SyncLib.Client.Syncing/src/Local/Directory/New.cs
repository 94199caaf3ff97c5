/*
 * Pushes a directory created on the local replica to the remote replica. Handle reads the
 * directory from the local replica but reads its remote counterpart from the node cache only. With
 * no cached remote entry the local node is added remotely. With a differing remote entry it either
 * raises a conflict or, when the event is forced, adds the local node anyway. On conflict,
 * CreateRemoteEventInLocalDB records the change in the local replica's change store before the
 * conflict is set and announced.
 */
using System;
using System.Threading.Tasks;
using Sync.Replica;
using Messaging;
using Messaging.Enum;
using DaldeNor;
using Logging;
using IO;
using SyncLib.Client.Indexing;
using SyncLib.Client.Replica;
using IO.Path;

namespace SyncLib.Client.Syncing.Local.Directory
{
    /// <summary>
    /// Created a directory on the local replica
    /// </summary>
    public class New : SyncHandler
    {
        public New(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote,
            ISyncNodeCache nodeCache, ILog logger) 
            : base(UniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, logger) { }

        protected override async Task<SyncHandleResult> Handle()
        {
            IO.Path.IPath localPath = this.LocalReplica.PathFactory.CreateFromRelativePath(this.CompareEvent.Event.Path);

            IDirectoryNode localDirectoryNode = null;

            //Target directory or file was removed on local replica
            if (false == LocalReplica.TryGetDirectoryNode(localPath, out localDirectoryNode))
            {
                // If the directory no longer exists locally there is nothing to push, so the event
                // counts as done and Success is returned.
                syncLog.Info("-----> Can't create remote directory: local does not exist " + this.CompareEvent.Event.Path);
                return SyncHandleResult.Success;
            }

            //Unchanged nothing to do
            IDirectoryNode remoteDirectoryNode = this.nodeCache.GetRemoteDirectory(localPath);
            // The remote side comes only from the node cache, not from the remote replica, so a
            // directory missing from the cache goes down the plain add path below.
            if(remoteDirectoryNode != null)
            {                
                if (null == localDirectoryNode)
                {
                    syncLog.Info("-----> Local Directory doesn't exist nothing to do " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }

                // Equals decides whether the cached remote directory already matches; a match ends
                // the event with Success and makes no remote call.
                if (localDirectoryNode.Equals(remoteDirectoryNode))
                {
                    this.syncLog.Info("-----> Creating remote directory: local and remote directory node are already the same, nothing to do for " + this.CompareEvent.Event.Path);
                    return SyncHandleResult.Success;
                }

                // Without Force nothing is overwritten: the event is stored, the conflict is set
                // with the event's own type first and Add second, OnConflict is raised, and a
                // conflict result is returned instead of Success.
                if (!this.CompareEvent.Force)
                {
                    this.CreateRemoteEventInLocalDB();
                    this.CompareEvent.SetConflict(new EventConflict(this.CompareEvent.Event.GetEventType(),SyncLib.DB.EventType.Add));
                    InvokeOnConflict(this, SyncHandleEventArgs.GetEventArgs(CompareEvent));

                    /* Conflict: Give user a chance to solve it */
                    syncLog.Info("Conflict creating a remote directory:" + this.CompareEvent.Event.Path + " already exists" + Environment.NewLine + "Creating conflict handler");
                    return SyncHandleResult.ConflictRemoteNewDirectoryAlreadyExists;
                }

                // A forced event adds the local node remotely even though a differing remote
                // directory is cached.
                await this.RemoteReplica.AddDirectory(localDirectoryNode);

                syncLog.Info("-----> Created remote directory " + this.CompareEvent.Event.Path);

                return SyncHandleResult.Success;
            }

            if (null == localDirectoryNode)
            {
                syncLog.Info("-----> Can't create remote directory - local does not exist " + this.CompareEvent.Event.Path);
                return SyncHandleResult.Success;
            }

            await this.RemoteReplica.AddDirectory(localDirectoryNode);

            syncLog.Info("-----> Created remote directory " + this.CompareEvent.Event.Path);

            return SyncHandleResult.Success;
        }

        /// <summary>
        /// Writes an Add event for this directory into the local replica's change store, typed as
        /// SyncPathType.RemoteChange, with the event type converted from the compare event.
        /// NotifyEventChanges is switched off around CreateEvent and then set back to its former
        /// value, so this write does not fire a change notification of its own.
        /// </summary>
        public void CreateRemoteEventInLocalDB()
        {
            var dbEvent = this.CompareEvent.Event;
            //Creating me event to notify the local replica that something changed.
            IReplicaEvent event_ = new ReplicaEvent(LocalReplica.Root.Path.Absolute,
                dbEvent.Path,
                SyncLib.DB.EventTypeConverter.Convert(dbEvent.GetEventType()),
                SyncLib.DB.SyncPathType.RemoteChange,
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
            return "Local Directory New => " + base.ToString();
        }
    }
}
