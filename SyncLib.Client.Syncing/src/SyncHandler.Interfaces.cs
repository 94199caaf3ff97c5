/*
 * Defines the outcome codes a sync handler reports and the contract every handler follows. A
 * handler holds one compared event together with the local and remote replicas and runs
 * asynchronously through Run. It exposes completion, progress and ETA, and raises events on start,
 * completion, conflict, a failed path and a special exception. CreatedAction reports an action
 * together with a success flag.
 */
using System;
using System.Threading.Tasks;
using SyncLib.DB.Models;
using DaldeNor;
using SyncLib.Client.Replica;
using Logging;

namespace SyncLib.Client.Syncing
{
    public enum SyncHandleResult
    {
        /// <summary>
        /// Success is 0, which is also the value of OK declared below and of
        /// default(SyncHandleResult); Enum.ToString on 0 may return either name.
        /// </summary>
        Success,
        Failed,
        ConflictLocalNewFileAlreadyExists,
        ConflictRemoteNewFileAlreadyExists,
        ConflictLocalNewDirectoryAlreadyExists,
        ConflictRemoteNewDirectoryAlreadyExists,
        ConflictLocalDeleteFileDoesntExists,
        ConflictRemoteDeleteFileDoesntExists,
        ConflictLocalDeleteDirectoryDoesntExists,
        ConflictRemoteDeleteDirectoryDoesntExists,
        DeleteFailed,
        NewFailed,
        PropertiesUpdatedFailed,
        DataUpdatedFailed,
        FailedPath,
        PermissionsDenied,
        PathTooLong,
        InvalidCharacters,
        FileNotFound,
        Locked,
        ResponseMessageError,
        SyncCanceled,
        ClientDisconnected,
		IncompatibleCaseSensitivity,		// Different case for filenames in folder
        HandlerRunStartFailed,
        FileContentDifferent, // Filenodes are different when they should be the same
        Virus,
        DirectoryNotEmpty,
        QuotaExceeded,
        // Added: names the business layer's sync job (065 NewSyncJob) checks a handler's result with.
        OK = Success,
        /// <summary>
        /// The implicit values run from Success at 0 to QuotaExceeded at 28, so this is 29. A new
        /// implicit member inserted right after QuotaExceeded would also get 29 and share the
        /// value.
        /// </summary>
        ErrorSyncDb = QuotaExceeded + 1,
        /// <summary>
        /// Fixed at 65535, far above the implicit range, so the counted members do not reach it.
        /// </summary>
        Unknown = 0x0000ffff
    }

    public delegate void CreatedAction(ISyncHandleAction action, bool succeed);

    public interface ISyncHandler : IIdentifiable
    {
        #region Properties

        ICompareEvent CompareEvent { get; }
        IClientLocalReplica LocalReplica { get; }
        IClientRemoteReplica RemoteReplica { get; }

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
        #endregion

        #region Methods
        Task Run();

        void UpdateETA(TimeSpan eta);
        #endregion
    }
}
