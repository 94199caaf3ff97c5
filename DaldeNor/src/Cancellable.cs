using System;
using System.Threading;
using System.Threading.Tasks;

namespace DaldeNor
{
    /// <summary>
    /// Cancellable facility with event that indicates
    /// whether currently job is cancelling or cancelled.
    /// </summary>
    public abstract class Cancellable : ICancellable
    {
        #region Class members 

        /// <summary>
        /// Gets current state of cancellation.
        /// </summary>
        public CanellationState Status { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the task was actually canceled.
        /// </summary>
        public virtual bool IsCancelled => Status == CanellationState.Cancelled;

        #endregion Class members 

        #region Properties 

        /// <summary>
        /// Implementations must call confirmCancel.Confirm() once the job has stopped, because
        /// Cancel blocks until that event is set.
        /// </summary>
        protected abstract void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info);

        #endregion Properties

        /// <summary>
        /// Cancels the specified task.
        /// </summary>
        public virtual void Cancel(CancellationInfo info)
        {
            // The event is also kept in the field, so the protected ConfirmCancel() can
            // release the wait.
            lock (cancelLock)
            {
                ManualResetEvent waitEvent = BeginCancel();
                DoCancel(new ConfirmCancel(waitEvent), info);
                // Blocks until the job confirms, so Cancelled is raised only after the job has
                // actually stopped.
                waitEvent.WaitOne();
                EndCancel();
            }
        }

        /// <summary>
        /// Cancels the specified task.
        /// </summary>
        public virtual async Task CancelAsync(CancellationInfo info) => await Task.Run(() => Cancel(info));

        #region Events

        /// <summary>
        /// Occurs while cancelling is in progress.
        /// </summary>
        public event EventHandler Canceling;

        /// <summary>
        /// Occurs when cancelling is completed.
        /// </summary>
        public event EventHandler Cancelled;

        #endregion Events

        #region Class members 

        /// <summary>
        /// Is invoked before the task start to cancel.
        /// </summary>
        protected ManualResetEvent BeginCancel()
        {
            // Setting the previous event before disposing it releases any thread still waiting
            // from an earlier cancel.
            resetEvent?.Set();
            resetEvent?.Dispose();
            resetEvent = null;
            Status = CanellationState.Cancelling;

            // Exceptions thrown by Canceling handlers are swallowed, so a failing subscriber
            // cannot stop the cancel sequence.
            try
            {
                Canceling?.Invoke(this, new EventArgs());
            }
            catch (Exception)
            {
            }

            return resetEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Is invoked after the task to cancel is done.
        /// </summary>
        protected void EndCancel()
        {
            Status = CanellationState.Cancelled;

            // As with Canceling, a throwing Cancelled handler cannot break the caller.
            try
            {
                Cancelled?.Invoke(this, new EventArgs());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Confirms the cancel of current operation to continue.
        /// </summary>
        protected void ConfirmCancel()
        {
            // Releases a pending Cancel wait, then marks the job Cancelled and raises Cancelled.
            if (resetEvent != null)
            {
                resetEvent?.Set();
            }

            EndCancel();
        }

        #endregion Class members 

        #region Dispose pattern

        /// <summary>
        /// Track whether Dispose has been called.
        /// </summary>
        private bool disposed = false;

        private ManualResetEvent resetEvent;

        protected readonly object cancelLock = new object();

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~Cancellable()
        {
            Dispose(false);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here.
            if (disposed)
            {
                return;
            }

            // Only an explicit Dispose touches the event; the finalizer path skips it.
            if (disposing)
            {
                // A running Cancel is allowed to finish first; setting the event then releases any
                // other waiter. The status is then forced to Cancelled without raising the event.
                lock (cancelLock)
                {
                    resetEvent?.Set();
                    resetEvent?.Dispose();

                    Status = CanellationState.Cancelled;
                    resetEvent = null;
                }
            }

            disposed = true;
        }

        #endregion Dispose pattern
    }
}
