/*
 * Runs a cancellation that keeps an entry in CriticalCancelationManager until it finishes. The
 * parameterless constructor registers the instance. Cancel runs the inherited BeginCancel,
 * DoCancel, wait and EndCancel sequence under the lock. The entry is then removed twice: once by
 * the manager's Cancelled handler and again by Unregister. Dispose also unregisters before the
 * base class forces the status to Cancelled.
 */
using System;
using DaldeNor;
using System.Threading.Tasks;

namespace DaldeNor
{
    /// <summary>
    /// Cancellation of critical operation, once cancelled
    /// the operation will never stop again
    /// until the application restarts.
    /// </summary>
    public abstract class CriticalCancelation : Cancellable, ICriticalCancelation
    {
        #region Class members 

        public Guid ID { get; private set; } = Guid.NewGuid();

        public string Name { get; protected set; }

        #endregion Class members 

        #region Constructors

        public CriticalCancelation()
        {
            Name = GetType().Name;
            Singleton<CriticalCancelationManager>.Instance.RegisterCriticalCancelation(this);
        }

        public CriticalCancelation(string name)
        {
            // This constructor does not register the instance, so the manager never lists or
            // cancels it.
            Name = name;
        }

        #endregion Constructors

        /// <summary>
        /// Cancels the specified task.
        /// </summary>
        public override void Cancel(CancellationInfo info)
        {
            lock (cancelLock)
            {
                var resetEvent = BeginCancel();
                DoCancel(new ConfirmCancel(resetEvent), info);
                // No Status check comes before this sequence, so a repeated call runs DoCancel
                // again.
                resetEvent.WaitOne();
                EndCancel();
            }
            // This runs outside the lock. If the Cancelled handler already removed the ID,
            // TryRemove just returns false.
            Unregister();
        }
        /// <summary>
        /// Cancels the specified task.
        /// </summary>
        public override async Task CancelAsync(CancellationInfo info) => await Task.Run(() => Cancel(info));

        protected void Unregister() => Singleton<CriticalCancelationManager>.Instance.UregisterCriticalCancelation(this);

        #region Dispose pattern
        private bool disposed = false;
        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~CriticalCancelation()
        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                Unregister();
            }

            disposed = true;
            base.Dispose(disposing);
        }
        #endregion Dispose pattern
    }
}
