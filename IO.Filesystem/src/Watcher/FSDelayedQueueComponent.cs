/*
 * Filesystem-specific batching queue. AddChange drops temporary and sync-bookkeeping paths, stores
 * the rest under a lock and restarts the base delay timer. NotifyChanges hands the collected batch
 * to the base OnChanged.
 */
namespace IO.filesystem.Watcher
{
    using Logging;
    using IO.Path;
    using DaldeNor;
    using System;
    using System.Linq;
    using System.Timers;

    internal class FSDelayedQueueComponent<T> : DelayedQueueComponent<T> where T : IFilesystemEvent
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(FSDelayedQueueComponent<T>));


        public override void AddChange(T obj)
        {
            try
            {
                // Paths containing .unison.tmp, and .sync files under a .Sync path, are never
                // queued.
                if (obj.Path.Relative.Contains(".unison.tmp")) return;
                if (obj.Path.Absolute.Contains(".Sync") && obj.Path.Relative.EndsWith(".sync")) return;

                lock (eventChanges)
                {
                    eventChanges.Add(obj);
                }

                lastChangetimeStamp = DateTime.Now;

                StartTimer();
            }
            catch (Exception ex)
            {
                log.Info("Exception happend during addChangedFile, will fullsync");
                log.Error("Exception: ", ex);
            }
        }

        public override void NotifyChanges()
        {
            try
            {
                delayTimer.Enabled = false;
            }
            catch (Exception)
            {
            }

            System.Collections.Generic.List<T> changes;
            lock (eventChanges)
            {
                changes = new System.Collections.Generic.List<T>(eventChanges);
                // Snapshot and clear under the lock, so changes arriving during notification go
                // into the next batch.
                eventChanges.Clear();
            }

            if (changes.Count > 0)
            {
                // Only for the log line: it cuts each absolute path at its first directory
                // separator and joins the distinct prefixes with no separator, e.g. C:\a\x and
                // D:\b give C:D:. A path with no separator contributes an empty string.
                var rootsToChange = changes
                    .Select(evnt => new string(evnt.Path.Absolute.Take(evnt.Path.Absolute.IndexOf(System.IO.Path.DirectorySeparatorChar)).ToArray()))
                    .Distinct()
                    .Aggregate((one, two) => one + two);

                log.Info("Notifying changed files, on " + rootsToChange + ",clearing paths at " + DateTime.Now.ToString("o"));

                OnChanged(changes);
            }
        }
    }
}
