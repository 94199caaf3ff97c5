/*
 * Takes replica events through AddChangedFile and reports them through FilesChanged;
 * ProcessChangesDelay and ForceUpdate set timing, and Error reports failures.
 */
using System;
using Sync.Replica;

namespace BelnoZo.Business.ReplicaWatcher
{
    public interface IDelayedQueueComponent<T> where T : IReplicaEvent
    {
        int ProcessChangesDelay { get; set; }

        event FilesChangedEventHandler<T> FilesChanged;
        event EventHandler Error;

        void AddChangedFile(T pEvent);

        void ForceUpdate();
    }
}
