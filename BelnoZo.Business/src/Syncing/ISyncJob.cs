/*
 * Sync job events: start, progress, per-path begin and end, errors, no access, quota exceeded,
 * completion and finish, plus an onFinished call.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    public interface ISyncJob
    {
        event EventHandler started;
        event ProgressEventHandler progress;
        event ErrorEventHandler error;
        event EventHandler noAccess;
        event EventHandler quotaExceeded;
        event PathEvent beginPath;
        event PathEvent endPath;
        event CompletedEventHandler syncCompleted;
        event EventHandler syncJobFinished;

        void onFinished();
    }
}
