using System;
using System.Collections.Generic;
using System.Threading;

namespace Threading
{
	///<summary>
	///This class can be used to send delegates off to a new thread
	///for processing. 
	///</summary>
	public class DelegateWorker<D,R,C> {

        #region variables
		/// <summary>
		/// Thread to report back to: the creating thread's switcher, or MainSwitcher when the
		/// creating thread is not registered.
		/// </summary>
		private ThreadSwitcher _objOriginalSyncer;
		private ThreadSynchronizer _objWorkerSyncer;
        #endregion

		///<summary>Delegate type that will be run.</summary>
		///<param name="doWorkArgs"> can be any type of object that is needed to run the do work method.</param>
		///<returns>Type R: The returned type from the delegate passed in.</returns>
		public delegate R DoWorkDelegate(D doWorkArgs);

		///<summary>Delegate for the run completion method. 
		///This method is invoked which will contain the completion
		///arguments as a parameter.</summary>
		///<param name="result">Type R: Result from the Do Work method that was run to notify
		///if anything needs to be done after the method has run.</param>
        ///<param name="ex">Exception: Exception from the delegate run async method if available</param>
		///<param name="completeArgs">Type C</param>
		public delegate void CompleteDelegate(R result, Exception ex, C completeArgs);

        #region fields
		private CompleteDelegate _delComplete = null;
		private C _completeArgs = default(C);
        #endregion

        #region events
		private event CompletedEventHandler Completed;
        #endregion

        #region constructors
		public DelegateWorker()
		{
			
			//find what thread we are wanting to report back to once our work is complete
			_objOriginalSyncer = ThreadSwitcherFactory.getCurrent();

            //if the thread switcher isnt found for our current thread
            //which means what we are running on isnt registered then default
            //to the Main Thread Switcher
            if (_objOriginalSyncer == null)
                _objOriginalSyncer = ThreadSwitcherFactory.MainSwitcher;

			//create a unique worker syncer
            int rndInt = new Random().Next(9999);
			// The worker gets its own dedicated thread, named with a random number from 0 to 9998;
			// two workers can share a name, and only the Thread object is used as the registry
			// key.
			_objWorkerSyncer = ThreadSwitcherFactory.Create("Delegate Worker #" + rndInt.ToString());
            // Background so a worker that never completes does not keep the process alive on exit.
            _objWorkerSyncer.Thread.IsBackground = true;
		}
        #endregion

		#region worker methods

		#region public methods

        ///<summary>Execute a Method on complete with arguments..</summary>
        ///<param name="pComplete">Method that will run on complete.</param>
        ///<param name="pArgs">Can be a generic object that will be passed into the 
        ///complete method run.</param>
        public void executeOnComplete(CompleteDelegate pComplete, C pArgs)
        {
			// Only one completion handler and argument are held; a second call replaces the first.
			_delComplete = pComplete;
			_completeArgs = pArgs;
        }

		///<summary>Run a delegate that has a return argument. 
		///The return argument will be passed into the CompleteArgs when
        ///the complete method is run. (Same as RunAsync.)
        ///</summary>
		///<param name="pDoWork">Delegate that needs to be run by the Delegate Worker
        ///on a new thread.</param>
		///<param name="pDoWorkArgs">Argument to be passed into the delegate to be run.</param>
		public void RunAsync(DoWorkDelegate pDoWork, D pDoWorkArgs) {

			//set up a new delegate that will call out general do work method.
			//This will let us catch any infrastructure exceptions that could
			//prevent us from getting a return.
			delegateParamsDelegate dp = new delegateParamsDelegate(DoWork);

			//set up a complete handler that will run when our do work is complete.
			Completed += new CompletedEventHandler(DelegateWorker_Complete);

			//start our work
			_objWorkerSyncer.runAsync(dp, new object[]{pDoWork , pDoWorkArgs});
		}
        #endregion

		#region private methods
		///<summary>Delegate type to be used when we are wrapping the do work
		///to try and catch any generic infrastructure type exceptions.</summary>
        ///<param name="pDoWork">Delegate that needs to be run by the Delegate Worker
        ///on a new thread.</param>
        ///<param name="pDoWorkArgs">Argument to be passed into the delegate to be run.</param>
		private delegate void delegateParamsDelegate(DoWorkDelegate pDoWork, D pDoWorkArgs);
		/// <summary>
		/// Runs on the worker thread. A throwing delegate leaves result at default(R), so the
		/// handler receives (default, exception).
		/// </summary>
		private void DoWork(DoWorkDelegate pDoWork, D pDoWorkArgs) {
			
			//set up our return default
			R result = default(R);
			Exception ex = null;

			try {
				//execute the delegate
				result = pDoWork(pDoWorkArgs);
			}
			catch(Exception e) {
                // DynamicInvoke wraps delegate exceptions in TargetInvocationException, so the
                // inner exception is passed on when there is one; any other exception that carries
                // an inner one is unwrapped the same way.
                if (e.InnerException == null)
                    ex = e;
                else
                    ex = e.InnerException;
			}

			//notify to our thread switcher that our work is completed
            if (Completed != null)
			    Completed(result, ex);
		}

		///<summary>Delegate type for our completed event.</summary>
		private delegate void CompletedEventHandler(R pResult, Exception pEx);

		///<summary>Run on complete. This method can be run when the current
		///thread type is not current meaning a different type of ThreadSwitcher
		///then the DelegateWorker expected to be used.
		///</summary>
		private delegate void objectExceptionDelegate(R pResult, Exception pEx);
		/// <summary>
		/// First reached on the worker thread; it re-queues itself onto the original switcher and
		/// returns, so the completion delegate and the disposal below run on the original thread.
		/// </summary>
		private void DelegateWorker_Complete(R pResult, Exception pEx) {
			//if the thread switcher is present and the complete
			//method will be running on a different listing then 
			//the one we found when we were constructed
			if (_objOriginalSyncer != null && _objOriginalSyncer.SwitchRequired) {
				//switch control to the correct listening thread type
				//of the same thread type we found in the constructor

				//prepare our delegate
				objectExceptionDelegate od = new objectExceptionDelegate(DelegateWorker_Complete);
				// Asynchronous, so the worker thread is not blocked waiting for the original
				// thread.
				_objOriginalSyncer.runAsync(od, new object[]{pResult, pEx});
				return;
			}

			//run our completed method if there is one.
			if (_delComplete != null) {
				List<object> args = new List<object>();
				args.Add(pResult);
                args.Add(pEx);

				if (_completeArgs != null)
					args.Add(_completeArgs);

				// The handler gets _completeArgs even when it is null; the list above is never
				// passed.
				_delComplete.DynamicInvoke(new object[] {pResult, pEx, _completeArgs});
			}

			//kill off our thread
			if (_objWorkerSyncer != null) {
				// Dispose runs on the original thread, so kill joins the worker thread rather than
				// aborting it.
				ThreadSwitcherFactory.Dispose(_objWorkerSyncer);
			}
		}
        #endregion

		#endregion
    }
}
