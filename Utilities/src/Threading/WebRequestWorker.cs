/*
 * Runs a work delegate on a web-request thread and delivers its result and exception back on the
 * thread that created the worker. The constructor captures both ThreadSynchronizer objects, and
 * RunAsync posts DoWork to the worker syncer. DoWork calls the work delegate, unwraps any
 * exception one level and raises the completion event. DelegateWorker_Complete then re-posts
 * itself to the original syncer if needed before calling the callback given to executeOnComplete.
 */
namespace Utilities.Threading {
    public class WebRequestWorker<D, R> {
        private ThreadSynchronizer _objOriginalSyncer;

        private ThreadSynchronizer _objWorkerSyncer;

        public delegate void CompleteDelegate(R result, System.Exception ex);


        public delegate R DoWorkDelegate(D doWorkArgs);


        private delegate void CompletedEventHandler(R pResult, System.Exception pEx);


        private CompletedEventHandler _delCompleted;

        protected CompleteDelegate _delComplete;

        private event CompletedEventHandler Completed {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _delCompleted += value; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _delCompleted -= value; }
        }


        public WebRequestWorker() {
            // The cast throws InvalidCastException if getCurrent returns something other than a
            // ThreadSynchronizer.
            _objOriginalSyncer = (ThreadSynchronizer)ThreadSwitcherFactory.getCurrent();
            _objWorkerSyncer = ThreadSwitcherFactory.NextWebRequestSwitcher;
        }


        /// <summary>
        /// _delComplete is read only when the work finishes, so registering the callback before
        /// RunAsync makes sure it is seen.
        /// </summary>
        public void executeOnComplete(CompleteDelegate pComplete) {
            _delComplete = pComplete;
        }


        public virtual void RunAsync(DoWorkDelegate pDoWork, D pDoWorkArgs) {
            delegateParamsDelegate delegateParamsDelegate = new delegateParamsDelegate(DoWork);
            _delCompleted += new CompletedEventHandler(DelegateWorker_Complete);
            _objWorkerSyncer.runAsync(delegateParamsDelegate, new object[] { pDoWork, pDoWorkArgs });
        }


        private delegate void delegateParamsDelegate(DoWorkDelegate pDoWork, D pDoWorkArgs);


        private void DoWork(DoWorkDelegate pDoWork, D pDoWorkArgs) {
            string strmessage;
            // The tag combines a random number from 1 to 9998, the worker thread name and the work
            // method name. It is printed only when an exception occurs.
            strmessage = string.Format(
                                       "[{0}][{1}]: {2} - ", new System.Random().Next(1, 9999).ToString(), _objWorkerSyncer.ThreadName,
                                       pDoWork.Method.Name
                                      );

            R result = default(R);
            System.Exception exception = null;
            try {
                result = pDoWork.Invoke(pDoWorkArgs);
            }
            catch (System.Exception ex) {
                // Only one level is unwrapped, so an exception wrapping another reports the inner
                // one, and deeper nesting stays wrapped. On failure, result keeps default(R).
                if (ex.InnerException == null) {
                    exception = ex;
                }
                else {
                    exception = ex.InnerException;
                }
            }
            if (exception != null) {
                System.Console.WriteLine(
                                         strmessage + ": Exception!!" + System.Environment.NewLine + exception.Message + System.Environment.NewLine + exception.StackTrace
                                        );
            }
            if (_delCompleted != null) {
                // This still runs on the worker thread, and DelegateWorker_Complete decides where
                // the callback runs.
                _delCompleted(result, exception);
            }
        }


        private delegate void objectExceptionDelegate(R pResult, System.Exception pEx);


        private void DelegateWorker_Complete(R pResult, System.Exception pEx) {
            if (_objOriginalSyncer != null &&
                _objOriginalSyncer.SwitchRequired) {
                objectExceptionDelegate weboptionsDoneDelegate = DelegateWorker_Complete;
                _objOriginalSyncer.runAsync(weboptionsDoneDelegate, new object[] { pResult, pEx });
                return;
            }

            if (_delComplete != null) {
                // DynamicInvoke is late-bound, so an exception thrown by the callback arrives
                // wrapped in a TargetInvocationException.
                _delComplete.DynamicInvoke(pResult, pEx);
            }
        }
    }
}
