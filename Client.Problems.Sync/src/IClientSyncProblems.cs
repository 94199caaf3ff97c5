/*
 * Collection of client sync problems; AddConflictSyncProblem records one conflict from both sides'
 * event types, sizes and modify dates, and returns a bool.
 */
using System;
using IO.Path;
using Problems.Sync;
using SyncLib.DB;

namespace Client.Problems.Sync
{
    public interface IClientSyncProblems : ISyncProblems<IClientSyncProblem>
    {
        bool AddConflictSyncProblem(IPath pPath, IO.NodeType pNodeType, EventType pLocalEventType,
            EventType pRemoteEventType, long pLocalSize, long pRemoteSize,
            DateTime pLocalModifyDate, DateTime pRemoteModifyDate);
    }
}
