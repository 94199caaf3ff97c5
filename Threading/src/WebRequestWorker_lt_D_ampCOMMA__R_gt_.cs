using System;

namespace Threading
{
	/// <summary>
	/// Delegate invoked when exception thrown processing web request calls.
	/// </summary>
	/// <param name="sender">Object invoking this method.</param>
	/// <param name="e">Exception thrown invoking delegate instance.</param>
	/// <param name="del">Delegate generating exception.</param>
	/// <param name="args">Arguments passed to delegate generating exception.</param>
	internal delegate void ExceptionEventHandler(object sender, Exception e, Delegate del, params Object[] args);

	/// <summary>
	/// Provides methods for invoking a single web request method on a dedicated
	/// worker thread.  Method invocation is typically done this way to prevent a
	/// method call from blocking the calling thread.  If an external resource is
	/// not responding, then a method call will block the thread until it returns.
	/// Using this class allows for the invocation of such methods without impeding
	/// program execution.
	/// </summary>
	/// <typeparam name="D">Web request delegate type which
	/// contains method definition to invoke.</typeparam>
	/// <typeparam name="R">Web request result type.</typeparam>
	/// <remarks>
	/// <para>
	/// Before calling <b>RunAsync</b>, it may be necessary to create your own
	/// arguments container to hold the arguments that are necessary to execute your
	/// target method.  This object will be passed into <b>RunAsync</b>
	/// and will be passed into the method which performs your work.
	/// </para>
	/// <para>
	/// The delegate passed into <b>executeOnComplete</b> is invoked on the
	/// thread which created this worker, when a switch to that thread is required.
	/// </para>
	/// </remarks>
	public class WebRequestWorker<D, R>
	{
		/// <summary>
		/// Web request delegate type to invoke.
		/// </summary>
		/// <param name="doWorkArgs">Method invocation arguments.</param>
		/// <returns>Web request result.</returns>
		public delegate R DoWorkDelegate(D doWorkArgs);

		/// <summary>
		/// Delegate to invoke once web request method is complete.
		/// </summary>
		/// <param name="result">Result of web request method invocation.</param>
		/// <param name="ex">Exception thrown from method invocation.</param>
		public delegate void CompleteDelegate(R result, Exception ex);

		private delegate void CompletedEventHandler(R pResult, Exception pEx);
		private event CompletedEventHandler Completed;

		private delegate void delegateParamsDelegate(DoWorkDelegate pDoWork, D pDoWorkArgs);
		private delegate void objectExceptionDelegate(R pResult, Exception pEx);

		private ThreadSynchronizer _objOriginalSyncer;
		private ThreadSynchronizer _objWorkerSyncer;

		/// <summary>
		/// Contains delegate to invoke once processing is complete.
		/// </summary>
		protected CompleteDelegate _delComplete;

		/// <summary>
		/// Create a new asynchronous web request worker instance.
		/// </summary>
		public WebRequestWorker()
		{
			// This captures the creating thread so completion can be sent back to it; the cast
			// throws if the current switcher is not a ThreadSynchronizer.
			_objOriginalSyncer = (ThreadSynchronizer)ThreadSwitcherFactory.getCurrent();
			// Each worker takes the next web request switcher when it is constructed, not when it
			// runs.
			_objWorkerSyncer = ThreadSwitcherFactory.NextWebRequestSwitcher;
		}

		/// <summary>
		/// Set the method which should be invoked after the asynchronous execution is complete.
		/// </summary>
		/// <param name="pComplete">Method to invoke at end of asynchronous execution.</param>
		public void executeOnComplete(CompleteDelegate pComplete)
		{
			_delComplete = pComplete;
		}

		/// <summary>
		/// Run the specified method with the specified arguments in a thread.
		/// </summary>
		/// <param name="pDoWork">Web request method to invoke within a thread.</param>
		/// <param name="pDoWorkArgs">Arguments to pass into method call.</param>
		public virtual void RunAsync(DoWorkDelegate pDoWork, D pDoWorkArgs)
		{
			delegateParamsDelegate objDelegate = new delegateParamsDelegate(DoWork);

			// A handler is added on every call, so calling RunAsync twice on one worker runs the
			// completion that many times for each later request.
			Completed += new CompletedEventHandler(DelegateWorker_Complete);

			_objWorkerSyncer.runAsync(objDelegate, pDoWork, pDoWorkArgs);
		}

		private void DoWork(DoWorkDelegate pDoWork, D pDoWorkArgs)
		{
			// The random number only tags the log lines of one run; it is not unique, so two runs
			// can share a tag.
			string prefix = $"[{new Random().Next(1, 9999).ToString()}][{_objWorkerSyncer.ThreadName}]: {pDoWork.Method.Name} - ";

			R funcResult = default(R);
			Exception objEx = null;

			// Exceptions are caught and passed to the completion rather than thrown, so the worker
			// thread keeps running; funcResult stays default(R) on failure.
			try
			{
				funcResult = pDoWork(pDoWorkArgs);
			}
			catch (Exception ex)
			{
				objEx = ex;

				System.Console.WriteLine(prefix + ": Exception!!" + Environment.NewLine + objEx.Message + Environment.NewLine + objEx.StackTrace);
			}

			// The event is read on the worker thread; with no handler attached the result is
			// dropped.
			if (Completed != null)
				Completed(funcResult, objEx);
		}

		private void DelegateWorker_Complete(R pResult, Exception pEx)
		{
			// When called off the original thread, this method queues itself onto that thread and
			// returns, so the second pass finds no switch required and runs _delComplete there.
			if (_objOriginalSyncer != null && _objOriginalSyncer.SwitchRequired)
			{
				objectExceptionDelegate objDel = new objectExceptionDelegate(DelegateWorker_Complete);
				_objOriginalSyncer.runAsync(objDel, pResult, pEx);
				return;
			}
			else if (_delComplete != null)
			{
				// DynamicInvoke wraps any exception from the completion method in a
				// TargetInvocationException.
				_delComplete.DynamicInvoke(pResult, pEx);
			}
		}
	}
}
