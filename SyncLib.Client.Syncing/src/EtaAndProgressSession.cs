/*
 * Keeps a sync's handlers, completions and timed durations by UniqueId under one lock. It
 * recomputes Progress and ETA whenever a handler reports or completes, or the session starts or
 * finishes, then raises ProgressAndEtaChanged. Timing pairs and completions are tracked
 * separately, so the ETA depends on StopTimingHandler calls, not on completions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Written from its users (EtaAndProgressManager creates one per sync, the executor adds the handlers, starts
    /// and finishes it, the handlers report timing, progress and completion; NewSyncJob listens to
    /// ProgressAndEtaChanged). Progress is the mean progress of the handlers, a completed one counting 100; the ETA
    /// is the mean time a completed handler took, times the handlers not yet completed.
    /// </summary>
    public class EtaAndProgressSession : IEtaAndProgressSession
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, ISyncHandler> handlers = new Dictionary<Guid, ISyncHandler>();
        private readonly HashSet<Guid> completed = new HashSet<Guid>();
        private readonly Dictionary<Guid, Stopwatch> running = new Dictionary<Guid, Stopwatch>();
        private readonly List<TimeSpan> durations = new List<TimeSpan>();
        /// <summary>
        /// Once Finish sets this, every recompute reports 100 and a zero ETA until Start clears it.
        /// </summary>
        private bool finished;

        public TimeSpan ETA { get; private set; } = TimeSpan.Zero;
        public double Progress { get; private set; }

        public event EventHandler<EtaAndProgressionArgsEventArgs> ProgressAndEtaChanged;

        public void Start()
        {
            // Start clears no handlers, completions or durations, so a restarted session keeps its
            // earlier counts.
            lock (sync) finished = false;
            Changed();
        }

        public void AddHandler(ISyncHandler handler)
        {
            // Keyed by UniqueId, so adding the same handler again replaces it and does not count
            // it twice; adding raises no event.
            lock (sync) handlers[handler.UniqueId] = handler;
        }

        public void AddHandlers(Dictionary<Guid, ISyncHandler> handlers)
        {
            foreach (var handler in handlers.Values) AddHandler(handler);
        }

        public void AddHandlers(Queue<ISyncHandler> handlers)
        {
            foreach (var handler in handlers) AddHandler(handler);
        }

        /// <summary>
        /// The handler argument is not stored; the recompute reads the current Progress of every
        /// registered handler.
        /// </summary>
        public void UpdateHandler(ISyncHandler handler) => Changed();

        public void StartTimingHandler(ISyncHandler handler)
        {
            lock (sync) running[handler.UniqueId] = Stopwatch.StartNew();
        }

        public void StopTimingHandler(ISyncHandler handler)
        {
            lock (sync)
            {
                // A stop without a start is ignored; a second start before the stop replaces the
                // watch, so only the last interval counts.
                if (running.TryGetValue(handler.UniqueId, out var watch))
                {
                    durations.Add(watch.Elapsed);
                    running.Remove(handler.UniqueId);
                }
            }
        }

        public void HanlerCompleted(ISyncHandler handler)
        {
            lock (sync)
            {
                // Also registers a handler that was never added, so it counts in both the mean and
                // the total.
                handlers[handler.UniqueId] = handler;
                completed.Add(handler.UniqueId);
            }
            Changed();
        }

        public void Finish()
        {
            lock (sync) finished = true;
            Changed();
        }

        private void Changed()
        {
            lock (sync)
            {
                if (finished)
                {
                    Progress = 100;
                    ETA = TimeSpan.Zero;
                }
                else
                {
                    // Completed handlers count 100 and the others their Progress capped at 100.
                    // For example, with one completed handler and two at 50 and 20: (100+50+20)/3
                    // ≈ 56.7.
                    Progress = handlers.Count == 0 ? 0 : handlers.Values.Average(h => completed.Contains(h.UniqueId) ? 100 : Math.Min(100, h.Progress));
                    int left = handlers.Count - completed.Count;
                    // The mean duration times the handlers left, with the tick average truncated.
                    // For example, durations of 10 s and 20 s with two handlers left: 15 s × 2 =
                    // 30 s.
                    ETA = durations.Count == 0 ? TimeSpan.Zero : TimeSpan.FromTicks((long)durations.Average(d => d.Ticks) * left);
                }
            }
            // Raised after the lock is released, so listeners can call back into the session
            // without blocking.
            ProgressAndEtaChanged?.Invoke(this, new EtaAndProgressionArgsEventArgs(Progress, ETA));
        }
    }
}
