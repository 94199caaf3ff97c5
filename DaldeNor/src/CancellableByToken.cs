using System;
using System.Threading;

namespace DaldeNor
{
    /// <summary>
    /// Cancellable facility with event that indicates
    /// whether currently job is cancelling or cancelled.
    /// </summary>
    public abstract class CancellableByToken : Cancellable, ICancellableByToken
    {
        #region Properties 

        public bool IsTokeCancelled => cancelationSource.IsCancellationRequested;

        #endregion Properties

        #region Class members 

        private CancellationTokenSource cancelationSource;

        #endregion Class members 

        public CancellableByToken()
        {
            cancelationSource = new CancellationTokenSource();
        }

        public CancellationToken GetToken()
        {
            if (cancelationSource == null)
                return CancellationToken.None;

            return cancelationSource.Token;
        }

        /// <summary>
        /// Cancels the specified task.
        /// </summary>
        public override void Cancel(CancellationInfo info)
        {
            // The lock, shared with Dispose, serializes callers. Status is never set back to Running,
            // not even by Reset, so later calls only cancel the current token.
            lock (cancelLock)
            {
                if (Status != CanellationState.Running)
                {
                    cancelationSource?.Cancel();
                    return;
                }
                cancelationSource.Cancel();
                var resetEvent = BeginCancel();
                DoCancel(new ConfirmCancel(resetEvent), info);
                // The wait happens inside the lock, so concurrent callers block until the job
                // confirms, then return at the status check.
                resetEvent.WaitOne();
                EndCancel();
            }
        }

        /// <summary>
        /// This replaces only the token source. Status stays as it is, so a later Cancel only
        /// cancels the new token.
        /// </summary>
        public void Reset()
        {
            var oldCancelationSource = cancelationSource;
            cancelationSource = new CancellationTokenSource();
            oldCancelationSource.Dispose();
        }

        public virtual void ThrowWhenCancelled()
        {
            if (IsTokeCancelled)
                throw new OperationCanceledException();
        }

        #region Dispose pattern
        private bool disposed = false;
        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~CancellableByToken()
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
                cancelationSource?.Dispose();
            }
            cancelationSource = null;

            disposed = true;
            base.Dispose(disposing);
        }
        #endregion Dispose pattern
    }
}
