/*
 * Tracks the sync handlers of one session: handlers are registered singly or in bulk, timed,
 * updated and marked complete, while the session exposes overall ETA and progress and raises an
 * event when they change.
 */
using System;
using System.Collections.Generic;

namespace SyncLib.Client.Syncing
{
    public interface IEtaAndProgressSession
    {
        void Start();

        void AddHandler(ISyncHandler handler);

        void AddHandlers(Dictionary<Guid, ISyncHandler> handlers);
        void AddHandlers(Queue<ISyncHandler> handlers);

        void UpdateHandler(ISyncHandler handler);
        void StartTimingHandler(ISyncHandler handler);
        void StopTimingHandler(ISyncHandler handler);

        void HanlerCompleted(ISyncHandler handler);

        void Finish();

        TimeSpan ETA { get; }
        double Progress { get; }

        event EventHandler<EtaAndProgressionArgsEventArgs> ProgressAndEtaChanged;
    }
}
