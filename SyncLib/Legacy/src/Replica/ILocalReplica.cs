/*
 * Declares the local side of a sync pair. Beyond IReplica it exposes the root directory, location
 * id, path filter, temp directory, database info, path factory, archive, event stores, permissions
 * and indexer, and it raises IndexingStarted, IndexingCompleted and IndexError. File transfers
 * take an IRemoteReplica as the other side. Permission checks return a PermissionResult, either
 * for one path or for the replica as a whole.
 */
using IO;
using IO.Path;
using DornevioLibrsync.DornevioFile;
using SyncLib.Archive;
using SyncLib.Events;
using SyncLib.Event;
using SyncLib.Filter;
using SyncLib.Index;
using SyncLib.DB;
using DB.Data.Connection;
using System;
using System.Collections.Generic;

namespace SyncLib.Replica
{
    public interface ILocalReplica : IReplica
    {
        IDirectoryNode Root { get; }
        Guid LocationId { get; }
        IPathFilter PathFilter { get; }
        string TempDirectoryPath { get; }
        IDbInfo DbInfo { get; }
        IPathFactory PathFactory { get; }
        IArchive Archive { get; }
        IReplicaEvents ReplicaEvents { get; }
        IReplicaChanges ReplicaChanges { get; }
        AccessControl.Path.IPathPermissions Permissions { get; }
        IIndexer Indexer { get; }
        event EventHandler IndexingStarted;
        event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;
        event EventHandler<IndexerErrorEventArgs> IndexError;

        Tuple<bool, string> SyncRequest();
        void AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica);
        void UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica);
        /// <summary>
        /// The delta is supplied by the caller here, whereas the two-argument UpdateFile takes
        /// none.
        /// </summary>
        void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delata);
        void AddPathsToQueue(List<IReplicaEvent> pChangedPaths);

        void Close(bool pCancelIndexing);
        List<string> GetAccounts();
        PermissionResult HasAccess(IPath pPath, AccessType pAccessType);
        PermissionResult HasAnyAccess(AccessType pAccessType);
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        void SetSyncId(IIdentifiable uniqueId);
        void CreateParentsForNode(IPath pPath, bool skipNodeCreation = false);
        bool ResetIndex();

        bool IsIndexed();

        (bool, SyncLib.DB.Indexing.IndexType) GetPreferedIndexMethod();

        /// <summary>
        /// Takes a batch of replica events and returns a bool, the same shape as the delegate that
        /// IIndexscheduler.SetEventIndexFunc accepts.
        /// </summary>
        bool IndexReplicEvents(IEnumerable<IReplicaEvent> events);

        IPath GetIPathFromRelativePath(string relatinvePath);

    }
}
