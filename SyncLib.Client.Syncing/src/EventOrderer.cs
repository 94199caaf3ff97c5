/*
 * Sorts compare events in place into the order the sync runs them. SortEvents hands List.Sort to a
 * task and waits on it with the caller's token. The comparer itself checks a separate token set
 * through SetToken, so either token can cancel. Ordering puts high-priority events first, then
 * separates node types, then ranks event types through a fixed table, and finally breaks ties on
 * path length and ordinal path text. Failures are logged and rethrown.
 */
using IO;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyncLib.DB;
using DaldeNor;

namespace SyncLib.Client.Syncing
{
    public class EventOrderer : IEventOrderer, ITokenCancelled
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(EventOrderer));
        public bool IsCancelled => cancellationToken.IsCancellationRequested;

        private ILog syncLog;
        private CancellationToken cancellationToken = CancellationToken.None;

        public EventOrderer()
        {
        }

        public EventOrderer(ILog externalLog)
        {
            syncLog = externalLog;
        }

        /// <summary>
        /// The token source here is never cancelled, so only the token from SetToken can stop this
        /// sort.
        /// </summary>
        public List<ICompareEvent> SortEvents(List<ICompareEvent> pEvents)
        {
            using (var source = new CancellationTokenSource())
            {
                var token = source.Token;
                return SortEvents(pEvents, token);
            }
        }

        public List<ICompareEvent> SortEvents(List<ICompareEvent> events, CancellationToken token)
        {
            syncLog?.Info($"Sorting {events.Count} event(s)...");

            try
            {
                // Sorts the same list object that is returned, so the caller's list is reordered
                // too.
                Task.Run(() => events.Sort(SortEventsByType), token).Wait(token);
                return events;
            }
            catch (OperationCanceledException oce)
            {
                syncLog?.Error($"Cancelled sorting events: {oce.Message}");
                throw;
            }
            catch (ArgumentException ae)
            {
                // Only an exception whose message mentions IComparer.Compare() gets the path
                // listing; every ArgumentException is rethrown.
                if (ae.Message.Contains("IComparer.Compare()"))
                {
                    var concatEvents = events
                        .Select(e => e.Event.Path)
                        .ToList()
                        .Aggregate((s1, s2) => " " + s1 + "] , [" + s2 + "]");
                    Log.Warn("sorting failed and the the following events could not be sorted:" + Environment.NewLine + " " + concatEvents);
                }
                throw;
            }
            catch (Exception e)
                when (e.HasInnerExceptionOfType<TaskCanceledException>(out var ex)
                      || e.HasInnerExceptionOfType<CancelledReplicaComparerException>(out ex))
            {
                syncLog?.Error($"Cancelled sorting events: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// This is used by SortEvents, which determines the order the sync events will be run. This is very important.
        /// In some cases, the order is incorrect if the path strings are of different length etc. This is some what manual.
        /// If there is any change, test all possible combinations.
        /// </summary>
        private int SortEventsByType(ICompareEvent eventFirst, ICompareEvent eventSecond)
        {
            // Checks the token from SetToken on every comparison, so a cancelled sync stops a long
            // sort partway.
            ThrowWhenCancelled();
            // A null first event sorts after the second, and a null second event sorts after the
            // first.
            if (eventFirst == null)
            {
                return 1;
            }
            // When both events are high priority they are ordered by the rules below.
            if (eventSecond == null || (eventFirst.Event.IsHighPriority && !eventSecond.Event.IsHighPriority))
            {
                return -1;
            }
            if (eventSecond.Event.IsHighPriority && !eventFirst.Event.IsHighPriority)
            {
                return 1;
            }

            var firstPathLength = eventFirst.Event.Path.Length;
            var secondPathLength = eventSecond.Event.Path.Length;
            var fistType = eventFirst.Event.GetEventType();
            var firstNodeType = eventFirst.Event.GetNodeType();
            var secondType = eventSecond.Event.GetEventType();
            var secondNodeType = eventSecond.Event.GetNodeType();

            // Mixed node types: a directory MoveRight goes after the other event; otherwise a
            // non-file goes before a file. Example: a new directory against a new file returns -1,
            // so the directory comes first.
            if (firstNodeType != secondNodeType)
            {
                if (fistType == EventType.MoveRight && firstNodeType == NodeType.Directory)
                {
                    return 1;
                }

                if (secondType == EventType.MoveRight && secondNodeType == NodeType.Directory)

                {
                    return -1;
                }

                if (firstNodeType != NodeType.File)
                {
                    return -1;
                }

                return 1;
            }

            // Entry [i, j] is -1 when i is below j, 1 when above and 0 on the diagonal, so events
            // rank New, DataUpdated, MoveLeft, MoveRight, Deleted. Example: New against Deleted
            // reads [0, 4] = -1, so the new event sorts first.
            var eventTypeOrder = new int[,]
            {
                {0, -1, -1, -1, -1},
                {1, 0, -1, -1, -1},
                {1, 1, 0, -1, -1},
                {1, 1, 1, 0, -1},
                {1, 1, 1, 1, 0}
            };

            // The stored names (indexer, server events, handlers); read as Create/Update/Delete before, which nothing stores.
            var eventTypeDictionary = new Dictionary<EventType, int>
            {
                {EventType.New, 0},
                {EventType.DataUpdated, 1},
                {EventType.MoveLeft, 2},
                {EventType.MoveRight, 3},
                {EventType.Deleted, 4}
            };
            // An event type missing from the table sorts after a known one; when both are unknown
            // the first is placed after.
            if (!eventTypeDictionary.TryGetValue(fistType, out var firstEventPositionOnTable))
            {
                return 1;
            }

            if (!eventTypeDictionary.TryGetValue(secondType, out var secondEventPositionOnTable))
            {
                return -1;
            }
            var sortingResult = eventTypeOrder[firstEventPositionOnTable, secondEventPositionOnTable];
            // Same rank: shorter paths go first, so parents precede children; for example, New on
            // "a" (length 1) against New on "a/b" (length 3) gives -1. For a directory MoveRight
            // the multiplier -1 flips this, putting deeper paths first. Equal lengths fall back to
            // ordinal comparison.
            if (sortingResult == 0)
            {
                var multiply = firstNodeType == NodeType.Directory && fistType == EventType.MoveRight ? -1 : 1;
                if (firstPathLength > secondPathLength)
                {
                    return (1 * multiply);
                }
                else if (firstPathLength < secondPathLength)
                {
                    return -1 * multiply;
                }
                else
                {
                    return string.CompareOrdinal(eventFirst.Event.Path, eventSecond.Event.Path) * multiply;
                }
            }
            else
            {
                return sortingResult;
            }
        }

        public void SetToken(CancellationToken token)
        {
            this.cancellationToken = token;
        }

        public void ThrowWhenCancelled()
        {
            var token = this.cancellationToken;
            token.ThrowIfCancellationRequested();
        }
    }
}
