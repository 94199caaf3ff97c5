/*
 * Tracks ETA and progress over a set of sync handlers. Handlers are added singly, from a
 * dictionary or from a queue, and are timed with start and stop calls and marked through
 * HanlerCompleted. Changes are raised through ProgressAndEtaChanged between Start and Finish.
 */
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;

namespace SyncLib.Syncing
{
    public interface IEtaAndProgressSession
    {
        TimeSpan ETA { get; }
        double Progress { get; }

        event EventHandler<EtaAndProgressionArgsEventArgs> ProgressAndEtaChanged;

        void Start();

        void AddHandler(ISyncHandler handler);
        void AddHandlers(Dictionary<Guid, ISyncHandler> handlers);
        void AddHandlers(Queue<ISyncHandler> handlers);
        void UpdateHandler(ISyncHandler handler);

        void StartTimingHandler(ISyncHandler handler);
        void StopTimingHandler(ISyncHandler handler);

        void HanlerCompleted(ISyncHandler handler);

        void Finish();
    }
}
