/*
 * Declares one unit of sync work between a local and a remote replica for a compare event. Run
 * executes it, and the handler exposes busy, started and completed flags together with progress
 * and ETA. Lifecycle events report start, completion, conflict, failed paths and special
 * exceptions. The two delegates each take a DB.Models.Event.
 */
using IO.Path;
using DornevioLibrsync.DornevioFile;
using System;
using SyncLib.DB;
using SyncLib.Event;
using SyncLib.Node;
using SyncLib.Replica;
using IO;

namespace SyncLib.Syncing
{
    public delegate void ConflictDetected(DB.Models.Event pEvent);

    public delegate void ReplicaCompareEventHandled(DB.Models.Event pEvent);

    public interface ISyncHandler : IIdentifiable
    {
        ICompareEvent CompareEvent { get; }
        ILocalReplica LocalReplica { get; }
        IRemoteReplica RemoteReplica { get; }

        bool IsCompleted { get; }
        bool IsBusy { get; }
        bool HasStarted { get; }

        double Progress { get; }
        TimeSpan ETA { get; }

        Guid SyncId { get; }

        event EventHandler<SyncHandleEventArgs> OnStart;
        event EventHandler<SyncHandleEventArgs> OnComplete;
        event EventHandler<SyncHandleEventArgs> OnConflict;
        event EventHandler<SyncHandleErrorEventArgs> OnFailedPath;
        event EventHandler<SyncHandleSpecialExceptionEventArgs> OnSpecialException;

        void Run();
        void UpdateETA(TimeSpan eta);
    }
}
