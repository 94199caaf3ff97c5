/*
 * Extends IReplica with the local side of a sync: root directory, location id, ignore filter, temp
 * directory path, archive, database info and path factory. Local file methods take the remote
 * replica as their content source. Further methods cover permission checks, the list of accounts,
 * index reset and status, and Close.
 */
using SyncLib;
using DB.Data.Connection;
using IO;
using IO.Path;
using Ignores;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sync.Messaging.Enum;
using Logging;
using Messaging.Enum;
using DaldeNor;

namespace Sync.Replica
{
    public interface ILocalReplica : IReplica
    {
        IDirectoryNode Root { get;}
        Guid LocationId { get;}
        IIgnoreFilter IgnoreFilter { get;}
        string TempDirectoryPath { get;}
        Archive.IArchive Archive { get; }
        IDbInfo DbInfo { get; }
        IPathFactory PathFactory { get; }

        /// <summary>
        /// Takes no workspace name and returns three values: a bool, a string and a TransferType.
        /// </summary>
        Tuple<bool, string, TransferType> SyncRequest();
        Task AddFile(IFileNode pNode, TransferType transferType, IRemoteReplica pRemoteReplica);
        Task UpdateFile(IFileNode pNode, TransferType transferType, IRemoteReplica pRemoteReplica);
        /// <summary>
        /// Returns a ResponseCode, whereas the Delete in IFileSystemActions returns nothing.
        /// </summary>
        ResponseCode Delete(IPath pPath, NodeType pNodeType);
        void AddDirectory(IDirectoryNode pNode);
        void Close();
        List<string> GetAccounts();
        /// <summary>
        /// Checks access for a given path, while HasAnyAccess below takes only the access type.
        /// </summary>
        SyncLib.DB.PermissionResult HasAccess(IPath pPath, SyncLib.DB.AccessType pAccessType);
        SyncLib.DB.PermissionResult HasAnyAccess(SyncLib.DB.AccessType pAccessType);
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        void SetSyncId(IIdentifiable uniqueId);
        /// <summary>
        /// skipNodeCreation is false by default.
        /// </summary>
        void CreateParentsForNode(IPath pPath, bool skipNodeCreation = false);
        bool ResetIndex();
        bool IsIndexed();
        IPath GetIPathFromRelativePath(string relatinvePath);
    }
}
