/*
 * A sync problem for a path that changed on both sides. It passes Conflict as the error and Local
 * as the origin to the base constructor. It keeps each side's event type, size and modify date as
 * read-only values, which whoever chooses the winning version can compare.
 */
using System;
using Client.Problems.Sync.Solution;
using IO.Path;

using Problems.Sync;
using Problems.Sync.Solution;
using SyncLib.DB;
using Sync.Replica;

namespace Client.Problems.Sync {
    internal class ConflictSyncProblem : ClientSyncProblem, IConflictSyncProblem {
        public EventType LocalEventType { get; }
        public EventType RemoteEventType { get; }
        public long LocalSize { get; }
        public long RemoteSize { get; }
        public DateTime LocalModifyDate { get; }
        public DateTime RemoteModifyDate { get; }

        public ConflictSyncProblem(
            IPath pPath,
            IO.NodeType pNodeType,
            int pMaxRetries,
            ISyncProblemSolutionFactory<IClientSyncProblem> pSyncProblemSolutionFactory,
            EventType pLocalEventType,
            EventType pRemoteEventType,
            long pLocalSize,
            long pRemoteSize,
            DateTime pLocalModifyDate,
            DateTime pRemoteModifyDate,
            Logging.ILog pProblemLog
        ) : base(pPath, pNodeType, SyncError.Conflict, PathOrigin.Local, pMaxRetries, pSyncProblemSolutionFactory, pProblemLog) {
            // These properties have no setters, so the snapshot of both sides stays as it was when
            // the conflict was recorded.
            LocalEventType = pLocalEventType;
            RemoteEventType = pRemoteEventType;
            LocalSize = pLocalSize;
            RemoteSize = pRemoteSize;
            LocalModifyDate = pLocalModifyDate;
            RemoteModifyDate = pRemoteModifyDate;
        }
    }
}
