using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Interfaces;

namespace Utilities.Delay
{
    /// <summary>
    /// Written from its caller (054 FileSystemWatcher): collects changed-file events and reports them as one batch.
    /// </summary>
    public interface IDelayedQueueComponent
    {
        int ProcessChangesDelay { get; set; }

        event FilesChangedEventHandler FilesChanged;
        event EventHandler Error;

        void AddChangedFile(IFilesystemEvent pEvent);

        /// <summary>Reports the queued changes now instead of waiting for the delay.</summary>
        void ForceUpdate();
    }

    /// <summary>
    /// DaldeNor's delayed queue for file events: a batch goes out once the delay (in milliseconds) has passed
    /// without a new change. A subscriber that throws raises Error instead of breaking the queue.
    /// </summary>
    public class DelayedQueueComponent : DaldeNor.DelayedQueueComponent<IFilesystemEvent>, IDelayedQueueComponent
    {
        public event FilesChangedEventHandler FilesChanged;
        public event EventHandler Error;

        public DelayedQueueComponent(int pDelayMilliseconds)
        {
            ProcessChangesDelay = pDelayMilliseconds;
            DelayElapsed += (s, e) =>
            {
                try
                {
                    FilesChanged?.Invoke(this, new FilesChangedEventArgs(e.Changes.ToList()));
                }
                catch (Exception)
                {
                    Error?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>The delay in milliseconds (DaldeNor's queue counts seconds).</summary>
        public new int ProcessChangesDelay
        {
            get => (int)(base.ProcessChangesDelay * 1000);
            set => base.ProcessChangesDelay = value / 1000.0;
        }

        public void AddChangedFile(IFilesystemEvent pEvent) => AddChange(pEvent);

        public void ForceUpdate() => Flush();
    }
}
