/*
 * Adds a CancellationTokenSource to a critical cancellation so that running work can poll a token.
 * Cancel signals the token first, then runs the inherited locked sequence and unregisters.
 * GetToken hands out the current token, and Reset swaps in a fresh source. Dispose releases the
 * source before the base classes unregister.
 */
using System;
using System.Threading;

namespace DaldeNor
{
    public abstract class CriticalCancelationByToken : CriticalCancelation, ICriticalCancelationByToken
    {
        #region Fields

        private CancellationTokenSource cancelationSource;

        #endregion Fields

        #region Class members

        public bool IsTokeCancelled => cancelationSource.IsCancellationRequested;

        #endregion Class members

        #region Constructors 

        public CriticalCancelationByToken()
        {
            cancelationSource = new CancellationTokenSource();
        }
        #endregion Constructors

        public CancellationToken GetToken()
        {
            // After Dispose the source is null, so callers get CancellationToken.None, which never
            // signals.
            if (cancelationSource == null)
                return CancellationToken.None;

            return cancelationSource.Token;
        }

        /// <summary>
        /// Сancels the specified task.
        /// </summary>
        public override void Cancel(CancellationInfo info)
        {
            // The token is signalled before the lock is taken, so watching code sees the request
            // even while another Cancel still holds the lock.
            cancelationSource.Cancel();
            lock (cancelLock)
            {
                var resetEvent = BeginCancel();
                DoCancel(new ConfirmCancel(resetEvent), info);
                resetEvent.WaitOne();
                EndCancel();
            }
            Unregister();
        }

        public void Reset()
        {
            var oldCancelationSource = cancelationSource;
            // The new source is stored before the old one is disposed, so GetToken returns the new
            // token from then on. Tokens handed out earlier stay tied to the old source and are
            // not signalled by a later Cancel.
            cancelationSource = new CancellationTokenSource();
            oldCancelationSource.Dispose();
        }

        public void ThrowWhenCancelled()
        {
            if (IsTokeCancelled)
                throw new System.OperationCanceledException();
        }

        #region Dispose pattern
        private bool disposed = false;
        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~CriticalCancelationByToken()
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
