using System;
using System.Collections.Generic;
using System.Timers;

namespace DaldeNor
{
    /// <summary>
    /// The changes one delayed batch hands on.
    /// </summary>
    public class DelayedQueueChangedEventArgs<T> : EventArgs
    {
        public DelayedQueueChangedEventArgs(IEnumerable<T> changes)
        {
            Changes = changes;
        }

        public IEnumerable<T> Changes { get; }
    }

    /// <summary>
    /// Collects changes and hands them on as one batch once ProcessChangesDelay seconds have passed
    /// without a new change; Flush hands on the queued changes at once.
    /// </summary>
    public class DelayedQueueComponent<T> : IDisposable
    {
        protected readonly List<T> eventChanges = new List<T>();
        protected DateTime lastChangetimeStamp;
        protected readonly Timer delayTimer;

        public DelayedQueueComponent()
        {
            delayTimer = new Timer { AutoReset = false };
            delayTimer.Elapsed += (o, e) => NotifyChanges();
        }

        /// <summary>
        /// Delay in seconds after the last change before the batch is handed on.
        /// </summary>
        public double ProcessChangesDelay { get; set; }

        public event EventHandler<DelayedQueueChangedEventArgs<T>> DelayElapsed;

        public event EventHandler Flushed;

        public virtual void AddChange(T obj)
        {
            lock (eventChanges)
            {
                eventChanges.Add(obj);
            }
            lastChangetimeStamp = DateTime.Now;
            StartTimer();
        }

        /// <summary>
        /// (Re)starts the delay, so each change pushes the batch back.
        /// </summary>
        protected void StartTimer()
        {
            delayTimer.Stop();
            delayTimer.Interval = Math.Max(1, ProcessChangesDelay * 1000);
            delayTimer.Start();
        }

        public virtual void NotifyChanges()
        {
            delayTimer.Enabled = false;
            List<T> changes;
            lock (eventChanges)
            {
                changes = new List<T>(eventChanges);
                eventChanges.Clear();
            }
            if (changes.Count > 0)
                OnChanged(changes);
        }

        protected void OnChanged(List<T> changes)
        {
            DelayElapsed?.Invoke(this, new DelayedQueueChangedEventArgs<T>(changes));
        }

        public void Flush()
        {
            NotifyChanges();
            Flushed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            delayTimer.Dispose();
        }
    }
}
