using System;
using System.Threading;
using System.Windows.Threading;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// adapts the functions to seamlessly switch contexts from one thread to another
    /// as defined by the Dispatcher interface
    /// </summary>
    public class DispatcherThreadSwitcherAdapter : Threading.ThreadSwitcher
    {
        private System.Windows.Threading.Dispatcher _objDispatcher = null;
        /// <summary>
        /// Maximum specification of the timeout.
        /// Namely the timeout can be set between TimeSpan.Zero and TimeSpan based upon the number of milliseconds
        /// Int32.MaxValue which is a little over 24 days.
        /// </summary>
        private TimeSpan _tmsTimeOut = new TimeSpan(0, 2, 30);
        
        /// <summary>
        /// Constructor
        /// </summary>
        public DispatcherThreadSwitcherAdapter(System.Windows.Threading.Dispatcher pDisp)
        {
            _objDispatcher = pDisp;
            // A null dispatcher throws here, so every constructed instance holds one.
            this._objDispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(_objDispatcher_UnhandledException);
        }

        private void _objDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            this.handleException(e.Exception);
            // Marked handled only after handleException returns, so that the dispatcher keeps
            // running. If the handler itself throws, Handled stays false.
            e.Handled = true;
        }

        /// <summary>
        /// Begins an asynchronous operation on the thread corresponding to the receiver.
        /// </summary>
        /// <param name="method">is the method to invoke on the destination thread.</param>
        /// <param name="args">are arguments passed in the method invocation.</param>
        protected override IAsyncResult beginInvoke(Delegate method, params object[] args)
        {
            // Returns as soon as the call is queued. The one-argument adapter is used here, so
            // AsyncState is null.
            return new DispatcherAsyncResultAdapter(this._objDispatcher.BeginInvoke(method, args));
        }

        /// <summary>
        /// Synchronously invoke the delegate in the context of
        /// the receipient thread.
        /// </summary>
        /// <param name="method">is the method to invoke on the destination thread.</param>
        /// <param name="args">are arguments passed in the method invocation.</param>
        /// <returns>A value returned by the method in the invocation context.</returns>
        protected override object invoke(Delegate method, params object[] args)
        {
            // Blocks the caller for at most 2 minutes 30 seconds, which is 150,000 ms and well
            // under the Int32.MaxValue millisecond limit.
            return this._objDispatcher.Invoke(method, this._tmsTimeOut, args);
        }

        /// <summary>
        /// This is the thread that is associated with the implementing receiver.
        /// </summary>
        public override Thread Thread
        {
            get
            {
                if (this._objDispatcher != null)
                    return this._objDispatcher.Thread;
                return null;
            }
        }
        #region AsyncResultImpl

        /// <summary>
        /// Adapts DispatcherOperation to the IAsyncResult model.
        /// </summary>
        private class DispatcherAsyncResultAdapter : IAsyncResult
        {
            private DispatcherOperation m_op;
            private object m_state;

            /// <summary>
            /// Constructor embeds the dispatcher operation.
            /// </summary>
            /// <param name="operation"></param>
            public DispatcherAsyncResultAdapter(DispatcherOperation operation)
            {
                this.m_op = operation;
            }

            /// <summary>
            /// Constructor embeds the dispatcher operation, and async state.
            /// </summary>
            /// <param name="operation"></param>
            /// <param name="state"></param>
            public DispatcherAsyncResultAdapter(DispatcherOperation operation, object state)
                :this(operation)
            {
                this.m_state = state;
            }

            /// <summary>
            /// Retrieves the underlying Dispatcher operation.
            /// </summary>
            public DispatcherOperation Operation
            {
                get { return this.m_op; }
            }

            public Object AsyncState
            {
                get { return this.m_state; }
            }

            public WaitHandle AsyncWaitHandle
            {
                // No wait handle is given. Callers wait through Operation or by polling
                // IsCompleted.
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                // Always false, because BeginInvoke queues the call even when it is made from the
                // dispatcher's own thread.
                get { return false; }
            }

            public bool IsCompleted
            {
                // Only the Completed status counts, so an aborted operation never reports
                // IsCompleted as true.
                get { return this.m_op.Status == DispatcherOperationStatus.Completed; }
            }
        }

        #endregion
    }

    
}
