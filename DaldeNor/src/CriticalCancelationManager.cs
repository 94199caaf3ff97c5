/*
 * Keeps a thread-safe table, keyed by ID, of critical cancellations that have not yet finished,
 * and reports their names grouped by Status. Entries arrive through RegisterCriticalCancelation.
 * They leave when their Cancelled event fires or when UregisterCriticalCancelation is called, so
 * an empty table means nothing remains to cancel. CancellAll and CancellAllAsync start CancelAsync
 * on each entry found while enumerating and wait for all of them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DaldeNor;
using System.Linq;
using System.Threading.Tasks;

namespace DaldeNor
{
    /// <summary>
    /// This class manages cancelation of operations ment to be
    /// strictly executed through application instance
    /// and are wild cardied.
    /// </summary>
    public class CriticalCancelationManager : Singleton<CriticalCancelationManager>
    {
        #region Fields

        private readonly ConcurrentDictionary<Guid, ICriticalCancelation> criticalList =
            new ConcurrentDictionary<Guid, ICriticalCancelation>();

        #endregion Fields

        #region Class members 

        public bool AllCanceldOrStopped => criticalList.IsEmpty;

        public int Count => criticalList.Count;

        /// <summary>
        /// Each of these lists is a snapshot taken on every read. An entry can change Status or be
        /// removed between two reads.
        /// </summary>
        public List<string> Running => criticalList
            .Where(c => c.Value.Status == CanellationState.Running)
            .Select(c => c.Value.Name)
            .ToList();

        public List<string> Pending => criticalList
            .Where(c => c.Value.Status == CanellationState.Cancelling)
            .Select(c => c.Value.Name)
            .ToList();

        public List<string> Cancelled => criticalList
            .Where(c => c.Value.Status == CanellationState.Cancelled)
            .Select(c => c.Value.Name)
            .ToList();

        #endregion Class members 

        #region Constructors

        private CriticalCancelationManager()
        {
        }

        #endregion Constructors

        public void CancellAll(CancellationInfo info)
        {
            var tasks = new List<Task>();

            foreach (var item in criticalList)
            {
                tasks.Add(item.Value.CancelAsync(info));
            }

            // Blocks until every started cancellation has confirmed. An empty table returns at
            // once, and exceptions from any task surface together as an AggregateException.
            Task.WaitAll(tasks.ToArray());
        }

        public async Task CancellAllAsync(CancellationInfo info)
        {
            var tasks = new List<Task>();

            foreach (var item in criticalList)
            {
                tasks.Add(item.Value.CancelAsync(info));
            }

            await Task.WhenAll(tasks.ToArray());
        }

        public void RegisterCriticalCancelation(ICriticalCancelation cancelation)
        {
            criticalList.TryAdd(cancelation.ID, cancelation);
            // The handler is attached even when TryAdd finds the ID already present, so each call
            // adds another subscription.
            cancelation.Cancelled += (o, e) =>
            {
                if (o is ICriticalCancelation cc)
                {
                    criticalList.TryRemove(cc.ID, out var _);
                }
            };
        }

        public void UregisterCriticalCancelation(ICriticalCancelation cancelation)
        {
            criticalList.TryRemove(cancelation.ID, out var _);
        }
    }
}
