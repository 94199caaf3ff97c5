/*
 * Declares the remote side of a sync pair. Its file transfers take an ILocalReplica as the other
 * side, and GetFile adds a count of bytes already processed. GetFileDelta takes only a relative
 * path string. It also sends a sync report that returns a double, and answers through a bool and
 * string pair whether a full sync is required.
 */
using Messaging.Handler;
using DornevioLibrsync.DornevioFile;
using SyncLib.Behaviour;
using SyncLib.Messaging.Client.Enum;
using SyncLib.Node;
using SyncLib.Messaging.Objects;
using SyncLib.Replica.Watch;
using SyncLib.Syncing;

using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using IO;

namespace SyncLib.Replica
{
    public interface IRemoteReplica : IReplica
    {
        Tuple<bool, string> SyncRequest();
        double SyncReport(bool pUpdateTimers, SyncResult pSyncResult, SyncType pSyncType, List<SyncProblem> problems);
        BraberiaFileDelta GetFileDelta(string pRelativePath);
        void UpdateFileRsync(IFileNode pNode, ILocalReplica pRemoteReplica);
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte, long pProcessedBytes);
        void AddFile(IFileNode pNode, ILocalReplica pRemoteReplica);
        void UpdateFile(IFileNode pNode, ILocalReplica pRemoteReplica);
        void UpdateFileRsync(IFileNode pNode, ILocalReplica pRemoteReplica, BraberiaFileDelta delata);
        Tuple<bool, string> FullSyncRequired();
    }
}
