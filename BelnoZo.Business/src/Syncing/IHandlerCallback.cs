/*
 * Callbacks a sync handler makes to its client. They cover requests for a new full sync, a sync
 * without fast check, or archive removal; per-file begin and end; failed and conflicting paths;
 * connection, quota and access states; progress and errors; and the end of the sync.
 */
using Problems.Sync;

namespace BelnoZo.Business.Syncing
{
    public interface IHandlerCallback
    {
        void requestNewFullSync();

        void RequestNoFastCheckSync();

        void requestArchiveRemoval();

        /// <summary>
        /// BeginType gives the operation: Delete, Copy, Update or End.
        /// </summary>
        void BeginFile(string filename, BeginType beginType);

        void EndFile(string filename);

        void addFailedPath(string pFilename, SyncError pErrorType);

        void addConflictPath(string pFilename, string pLocalEvent, string pRemoteEvent);

        void addRemotePathToLong(string pFileNameRemoteEvent);

        void updateConflictWithLocalDetails(long pLocalSize, string pLocalDstamp);

        void updateConflictWithRemoteDetails(long pRemoteSize, string pRemoteDstamp);

        void onNoConnection();

        void onQuotaExceeded();

        void onNoAccess();

        void onProgress(int pProgress, string pTimeLeft);

        void onError(ErrorCode pCode);

        void onErrorReport(ErrorHandling.LogCode pCode, string pMessage);

        /// <summary>
        /// Used to notify the client that the connection has been used successfully for sync.
        /// </summary>
        void onSuccessfulConnection();

        void syncDidFinish();

        Workspace Workspace { get; }
    }
}
