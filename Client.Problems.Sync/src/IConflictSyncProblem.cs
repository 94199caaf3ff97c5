/*
 * Conflict problem contract that exposes the local and remote event type, size and modify date of
 * one path side by side.
 */
using System;
using IO.Path;
using Problems.Sync;
using SyncLib.DB;

namespace Client.Problems.Sync
{
    public interface IConflictSyncProblem : IClientSyncProblem
    {
        EventType LocalEventType { get; }
        EventType RemoteEventType { get; }

        long LocalSize { get; }
        long RemoteSize { get; }

        DateTime LocalModifyDate { get; }
        DateTime RemoteModifyDate { get; }
    }
}
