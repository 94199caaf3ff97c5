/*
 * Runs a work delegate on a new background thread and hands its result, or the exception it threw,
 * back to the thread that built the worker. The constructor captures both switchers. RunAsync
 * posts DoWork to the worker thread. DoWork raises Completed, whose handler re-posts itself to the
 * original thread, calls the optional completion delegate there, then disposes the worker thread's
 * switcher.
 */
using System;

namespace Utilities.Threading
{
    public class DelegateWorker<D, R, C>
    {
        #region Delegates
        public delegate R DoWorkDelegate(D doWorkArgs);
        public delegate void CompleteDelegate(R result, Exception ex, C completeArgs);
        #endregion

        #region Private 
        private ThreadSwitcher _objOriginalSyncer;
        private ThreadSynchronizer _objWorkerSyncer;
        private delegate void delegateParamsDelegate(DoWorkDelegate pDoWork, D pDoWorkArgs);
        private event CompletedEventHandler Completed;
        private delegate void CompletedEventHandler(R pResult, Exception pEx);


        private CompleteDelegate _delComplete = null;
        private C _completeArgs = default(C);
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor: Creates a DelegateWorker on its own thread
        /// </summary>
        public DelegateWorker()
        {
            // Completion runs on the switcher captured here, so construct the worker on the thread
            // that should receive the result.
            _objOriginalSyncer = ThreadSwitcherFactory.getCurrent();
            if (_objOriginalSyncer == null) { _objOriginalSyncer = ThreadSwitcherFactory.MainSwitcher; } // Falls back to the main switcher if there is no current one
            Random objRandom = new Random();
            // Next(9999) gives 0 to 9998, e.g. "Delegate Worker #42"; the number only labels the
            // thread and nothing checks that it is unique.
            int iTreadID = objRandom.Next(9999);
            _objWorkerSyncer = ThreadSwitcherFactory.Create("Delegate Worker #" + iTreadID);
            // A background thread does not keep the process alive when it exits.
            _objWorkerSyncer.Thread.IsBackground = true;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Set this before the work can finish; if it is still null when completion arrives, the
        /// result is dropped, but the worker switcher is still disposed.
        /// </summary>
        public void executeOnComplete(CompleteDelegate pComplete, C pArgs)
        {
            _delComplete = pComplete;
            _completeArgs = pArgs;
        }

        public void RunAsync(DoWorkDelegate pDoWork, D pDoWorkArgs)
        {
            delegateParamsDelegate objDelegate = new delegateParamsDelegate(DoWork);
            // The handler is attached before the work is posted, so Completed has a listener by
            // the time DoWork ends.
            Completed += new CompletedEventHandler(DelegateWorker_Complete);
            _objWorkerSyncer.runAsync(objDelegate, pDoWork, pDoWorkArgs);
        }
        #endregion
        #region Private Methods
        private void DoWork(DoWorkDelegate pDoWork, D pDoWorkArgs)
        {
            R objReturn = default(R);
            Exception exCatch = null;
            try
            {
                objReturn = pDoWork.Invoke(pDoWorkArgs);
            }
            catch (Exception ex)
            {
                // Only one level is unwrapped: a wrapper exception is replaced by its direct inner
                // exception, and deeper nesting stays as it is.
                if (ex.InnerException == null)
                {
                    exCatch = ex;
                }
                else
                {
                    exCatch = ex.InnerException;
                }
            } // Let complete pass the exception towards the product code

            if (Completed != null)
            {
                Completed(objReturn, exCatch);
            } 
        }
        private delegate void objectExceptionDelegate(R pResult, Exception pEx);
        private void DelegateWorker_Complete(R pResult, Exception pEx)
        {
            // The first call comes from the worker thread, so it posts itself to the original
            // thread and returns; the second call, on the original thread, runs the callback.
            if (_objOriginalSyncer != null && _objOriginalSyncer.SwitchRequired)
            {
                objectExceptionDelegate objDelegate = new objectExceptionDelegate(DelegateWorker_Complete);
                _objOriginalSyncer.runAsync(objDelegate, pResult, pEx);
                return;
            }
            else 
            {
                if (_delComplete != null)
                {
                    _delComplete.DynamicInvoke(pResult, pEx, _completeArgs);
                }
            }

            // This is reached only on the original-thread pass, after the callback, so the worker
            // thread is released once.
            if (_objWorkerSyncer != null)
            {
                ThreadSwitcherFactory.Dispose(_objWorkerSyncer);
            }
        }
        #endregion
    }
}
