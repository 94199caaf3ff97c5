/*
 * Runs delegates on a dedicated named thread. Each ThreadSynchronizer owns a WorkerThread whose
 * loop drains a queue of WorkItem objects in arrival order and sleeps on an AutoResetEvent while
 * the queue is empty. Callers on other threads enqueue through beginInvoke and get the WorkItem
 * back as an IAsyncResult; invoke then blocks on that item's ManualResetEvent until the worker has
 * run it or the timeout passes. Exceptions thrown by a queued delegate travel back through an
 * event to the base class's handleException, and Dispose ends the loop through a mutex-guarded
 * flag. The TypeSafeAsyncThreadSwitcher classes wrap any ThreadSwitcher so callers pass a typed
 * delegate and matching arguments.
 */
using System;
using System.Collections;
using System.Threading;
using System.Security.Permissions;

namespace Threading
{
	/// <summary>
	/// Thread switcher that runs queued work on its own dedicated worker thread.
	/// </summary>
	[SecurityPermission (SecurityAction.Demand, ControlThread=true) ]
	public class ThreadSynchronizer : ThreadSwitcher, IDisposable
	{		
		#region variables
		/// <summary>
		/// Created once in the constructor and never replaced; it owns the thread, the queue and
		/// the wake-up event used by every call on this instance.
		/// </summary>
		private WorkerThread _objWorkerThread = null;
        #endregion //variables

        public override System.Threading.Thread Thread
        {
            get
            {
                // The base class compares this against the calling thread in SwitchRequired, so it
                // must be the worker's own thread for run and runAsync to decide correctly whether
                // to queue.
                if (_objWorkerThread != null)
                    return _objWorkerThread._thdThread;

                return null;
            }
        }

        #region abstract methods
    	/// <summary>
    	/// Never blocks: the item is queued and returned at once, and the worker thread runs it
    	/// later. The WorkItem gets a null async state, so AsyncState on the returned result is
    	/// null.
    	/// </summary>
    	protected override IAsyncResult beginInvoke(Delegate pMethod, params object[] pArgs)
        {
			WorkItem wi = new WorkItem(null, pMethod, pArgs);
			// Subscribing before queuing means an exception thrown as soon as the worker picks up
			// the item still reaches handleException.
			wi.unhandledExceptionOcurred += new ExceptionEventHandler(WorkItem_UnhandledExceptionOcurred);			
			_objWorkerThread.queueWorkItem(wi);			
			return wi;
		}

		/// <summary>
		/// Raised from CallBack, so this runs on the worker thread, not on the thread that queued
		/// the work.
		/// </summary>
		private void WorkItem_UnhandledExceptionOcurred(object sender, Exception e, Delegate del, params object[] args)
		{
			handleException(e, del, args);
		}

		public object endInvoke(IAsyncResult pResult)
        {			
			// Waits at most _intTimeOut milliseconds (360000, six minutes). If the delegate has
			// not finished by then, the wait gives up and the current MethodReturnedValue, still
			// null, is returned. pResult must be a WorkItem from beginInvoke or the cast fails.
			pResult.AsyncWaitHandle.WaitOne(_intTimeOut);
			return ((WorkItem)pResult).MethodReturnedValue;
		}
		
		///<summary>holds the time out value to wait on the handler from an ansyc call
		///setting to 6 min</summary>
		private int _intTimeOut = 360000;

		/// <summary>
		/// Blocking path used by the base run when the caller is on another thread. It must not be
		/// reached from the worker thread itself, since the queued item could not start until the
		/// wait ended; run avoids this because SwitchRequired is false there and it calls
		/// DynamicInvoke directly.
		/// </summary>
		protected override object invoke(Delegate pMethod, params object[] pArgs)
		{			
			IAsyncResult ar = beginInvoke(pMethod, pArgs);
			return endInvoke(ar);
        }
        #endregion //abstract methods

        #region constructor
        /// <summary>
        /// The worker thread is created and started here, so the instance accepts work as soon as
        /// construction returns.
        /// </summary>
        public ThreadSynchronizer(string pThreadName)
		{
			_objWorkerThread = new WorkerThread(pThreadName);			
        }
        #endregion //constructor

        ~ThreadSynchronizer()
		{
			
		}

        /// <summary>
        /// Stops the worker loop through kill; items still queued when the loop sees the end flag
        /// are not run. A second call returns at once once the thread has exited.
        /// </summary>
        public void Dispose() {
			//dispose of the worker thread
			_objWorkerThread.kill();
		}

		///<summary>
		///A thread that runs work items serially to its user interface
		///</summary>
		protected internal class WorkerThread
		{
			/// <summary>
			/// Public so the outer class can expose it as Thread; assigned only by createThread.
			/// </summary>
			public Thread		 _thdThread 			= null;
			/// <summary>
			/// Stop flag read by the loop and written by kill; all access goes through EndLoop,
			/// which holds _mtxEndLoopMutex around it.
			/// </summary>
			private bool		_blnEndLoop 		= false;
			private Mutex		_mtxEndLoopMutex 	= null;
			/// <summary>
			/// Auto-reset: each Set releases one WaitOne and then resets, and a Set with no waiter
			/// stays signaled until the next wait, so an item queued while the loop is draining is
			/// not slept on.
			/// </summary>
			private AutoResetEvent	_objItemAdded	= null;
			/// <summary>
			/// Non-generic queue of WorkItem objects; every access locks SyncRoot because callers
			/// enqueue from their own threads while the worker dequeues.
			/// </summary>
			private Queue		_objWorkItemQueue	= null;

			internal void queueWorkItem(WorkItem pWorkItem) {
				lock (_objWorkItemQueue.SyncRoot) {

					// After kill has closed the event, Set throws ObjectDisposedException; it is
					// swallowed here so the caller sees no error.
					try {
						//put the new item on the queue
						_objWorkItemQueue.Enqueue (pWorkItem); 
						
						//notify
						_objItemAdded.Set(); 
					}
					catch (ObjectDisposedException) {
						//we just want to handle this exception and not let it propogate.
						//do nothing.
					}
				}
			}

			internal WorkerThread(string pThreadName)
			{				
				_blnEndLoop 		= false;
				_thdThread 			= null;
				_mtxEndLoopMutex 	= new Mutex();
				_objItemAdded 		= new AutoResetEvent(false);
				_objWorkItemQueue 	= new Queue();

				// Started last, after the queue, mutex and event exist, because run uses all three
				// as soon as the thread begins.
				createThread(pThreadName);
			}

			//_blnEndLoop property
			private bool EndLoop 
			{
				get
				{
					bool bRet = false;
					// An ObjectDisposedException means kill has already closed the mutex; the flag
					// is then read without the lock.
					try {
						_mtxEndLoopMutex.WaitOne();
					}
					catch (ObjectDisposedException)
					{
						//just eat and move on because this is not a biggie.
					}

					bRet = _blnEndLoop;					

					try {
						_mtxEndLoopMutex.ReleaseMutex();
					}
					catch (ObjectDisposedException)
					{
						//just eat and move on because this is not a biggie.
					}
					return bRet;
				}
				// Only kill writes this, setting it true; nothing sets it back to false after
				// construction.
				set
				{
					try {
						_mtxEndLoopMutex.WaitOne();
					}
					catch (ObjectDisposedException)
					{
						//just eat and move on because this is not a biggie.
					}

					_blnEndLoop = value;

					try {
						_mtxEndLoopMutex.ReleaseMutex();	
					}
					catch (ObjectDisposedException)
					{
						//just eat and move on because this is not a biggie.
					}
				}
			}
			
			/// <summary>
			/// Returns the existing thread on a repeat call; the constructor calls it once.
			/// </summary>
			private Thread createThread(string pThreadName)
			{
				//if we already have the thread created, just return
				if (_thdThread != null)
                    return _thdThread;

                ThreadStart ts = new ThreadStart(run);
                _thdThread = new Thread(ts);
                _thdThread.Name = pThreadName;
                // A new Thread is a foreground thread by default, so unless a caller sets
                // IsBackground it keeps the process alive until kill ends its loop.
                _thdThread.Start();
                return _thdThread;
            }

            private bool QueueEmpty 
			{
				get 
				{ 
					lock (_objWorkItemQueue.SyncRoot) 
					{
						if (_objWorkItemQueue.Count > 0)
							return false;
						else
							return true;
					}
				}
			}
			
			/// <summary>
			/// Only the worker thread dequeues, so an item seen by QueueEmpty is still there when
			/// the lock is taken again; other threads can only add.
			/// </summary>
			private WorkItem GetNext() 
			{
				if (QueueEmpty)
					return null;

				lock (_objWorkItemQueue.SyncRoot) 
				{					
					return (WorkItem)_objWorkItemQueue.Dequeue();
				}				
			}

			/// <summary>
			/// Worker loop: drain all queued items in order, then sleep until the next Set. EndLoop
			/// is checked before each item, so kill takes effect between items, never in the middle
			/// of one.
			/// </summary>
			private void run()
			{
				while (! EndLoop)
				{
					while(!QueueEmpty) 
					{
						//put a test here to see if we should kill off this thread.
						if (EndLoop) 
							return;

						WorkItem workItem = GetNext();
						workItem.CallBack();
					}

					try {
						// If an item was queued after the inner loop saw an empty queue, the event
						// is already signaled and this returns at once, so the loop checks the
						// queue again.
						_objItemAdded.WaitOne();
					}
					catch (ObjectDisposedException)
					{
						//just eat and move on because this is not a biggie.
					}
				}
			}

			/// <summary>
			/// Sets the flag before calling Set so that the woken loop sees EndLoop true and exits
			/// instead of waiting again.
			/// </summary>
			public void kill()
			{
				//if this thread is not alive, dont go any further.
				if (! _thdThread.IsAlive)
					return;

				//notify that we need to end the loop
				EndLoop = true;

				//stop blocking the thread if we are
				_objItemAdded.Set();

				//wait for the thread to join if we are on two different threads
				if (_thdThread != System.Threading.Thread.CurrentThread) 
				{
					// Waits up to five seconds for the loop to exit, then closes the mutex and
					// event. A delegate still running after that hits the ObjectDisposedException
					// handlers in EndLoop and run.
					_thdThread.Join(5000);//give it 5 sec to finish whatever its doing

					if (_mtxEndLoopMutex != null)
						_mtxEndLoopMutex.Close();
					
					if (_objItemAdded != null)
						_objItemAdded.Close();
				}
				//we are on the same thread, abort whats running.
				else 
				{					
					// On the worker thread itself, Join would wait on its own thread, so the
					// thread aborts instead; Abort raises ThreadAbortException here, ending the
					// current item and the loop.
					_thdThread.Abort();
				}				
			}
		}
	}

	/// <summary>
	/// A queued delegate call that signals when it has been run.
	/// </summary>
	[Serializable]
	class WorkItem: IAsyncResult 
	{
		/// <summary>
		/// Handed to DynamicInvoke as is; its length and element types must match the delegate's
		/// parameters.
		/// </summary>
		private object[] 	_arrArgs 			= null;
		private object 		_objAsyncState 		= null;
		private bool 		_blnCompleted 		= false;
		private Delegate 	_delMethod 			= null;
		/// <summary>
		/// Manual-reset, so once set it stays set and every waiter, including ones that start
		/// waiting later, sees completion.
		/// </summary>
		private ManualResetEvent _objResetEvent	= null;
		private object 		_objMethodReturnedValue = null;

		/// <summary>
		/// Raised on the worker thread with the exception, delegate and arguments;
		/// ThreadSynchronizer forwards it to handleException.
		/// </summary>
		public event ExceptionEventHandler unhandledExceptionOcurred;

		internal WorkItem(object pAsyncState, Delegate pMethod, params object[] pArgs) {
			_objAsyncState 	= pAsyncState;
			_delMethod 		= pMethod;
			_arrArgs 		= pArgs;
			_objResetEvent 	= new ManualResetEvent(false);
			_blnCompleted 	= false;
		}

		object IAsyncResult.AsyncState {
			get {				
				return _objAsyncState;
			}
		}

		WaitHandle IAsyncResult.AsyncWaitHandle {
			get {
				return _objResetEvent;
			}
		}

		/// <summary>
		/// False because items are always run later by the worker thread, never inside beginInvoke.
		/// </summary>
		bool IAsyncResult.CompletedSynchronously {
			get {
				return false;
			}
		}

		bool IAsyncResult.IsCompleted {
			get {
				return Completed;
			}
		}

		/// <summary>
		/// Locks on the item itself, the same lock MethodReturnedValue uses.
		/// </summary>
		bool Completed {
			get {
				lock(this) {
					return _blnCompleted;
				}
			}

			set {
				lock(this) {					
					_blnCompleted = value;					
				}
			}
		}

		//Perform actual function of this work item class
		internal void CallBack() {

			try {
				// DynamicInvoke wraps an exception from the target in a TargetInvocationException,
				// so that wrapper is what the event receives.
				MethodReturnedValue = _delMethod.DynamicInvoke (_arrArgs);
			}
			//fire back exceptions that occurred on this work item so we can report
			catch(Exception e) {
				if (unhandledExceptionOcurred != null) {
					unhandledExceptionOcurred(this, e, _delMethod, _arrArgs);
				}
				// A failed call leaves null as the result, so invoke returns null after a failure.
				MethodReturnedValue = null;
			}
			// The result is stored before the handle is set, so a thread woken in endInvoke reads
			// the final value; Completed turns true just after.
			_objResetEvent.Set();
			Completed = true;
		}

		internal object MethodReturnedValue {
			get {
				object _lockObj;
				lock(this) { _lockObj = this._objMethodReturnedValue; }
				return _lockObj;					
			}
			set {
				lock(this) { _objMethodReturnedValue = value; }					
			}
		}
	}

	/// <summary>
	/// Wrappers that fix the delegate's parameter types at compile time. Each forwards to the
	/// wrapped switcher's runAsync, which queues the call when SwitchRequired is true and runs it
	/// inline otherwise.
	/// </summary>
	public class TypeSafeAsyncThreadSwitcher
	{
		public delegate void func();
		
		/// <summary>
		/// Stored as given; a null switcher only fails when SwitchRequired or runAsync is used.
		/// </summary>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		/// <summary>
		/// Forwards with no arguments, so the base runAsync receives an empty params array.
		/// </summary>
		public void runAsync(func pDel) {
			_objThreadSwitcher.runAsync(pDel);
		}
		
		private ThreadSwitcher _objThreadSwitcher;
	}

	//One arg version, requires methodA takes an object that is
	//safe to get casted into A
	public class TypeSafeAsyncThreadSwitcher<A>
	{
		public delegate void func(A arg1);
				
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		/// <summary>
		/// The single argument becomes the one element of the params array the base runAsync passes
		/// to DynamicInvoke.
		/// </summary>
		public void runAsync(func pDel, A arg1) {
			_objThreadSwitcher.runAsync(pDel, arg1);
		}

		public void runAsync(func pDel, A arg1, A arg2) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2);
		}

		private ThreadSwitcher _objThreadSwitcher;
	}

	//Two arg version
	public class TypeSafeAsyncThreadSwitcher<A,B>
	{
		/// <summary>
		/// The arguments keep their order, A then B, in the array handed to DynamicInvoke.
		/// </summary>
		public delegate void func(A arg1, B arg2);

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		public void runAsync(func pDel, A arg1, B arg2) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2);
		}
		
		private ThreadSwitcher _objThreadSwitcher;
	}

	//three arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C>
	{
		public delegate void func(A arg1, B arg2, C arg3);

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		public void runAsync(func pDel, A arg1, B arg2, C arg3) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3);
		}

		private ThreadSwitcher _objThreadSwitcher;
	}

	//Four arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		/// <summary>
		/// When run inline, an exception from the delegate is caught by the base runAsync and
		/// passed to handleException instead of reaching the caller.
		/// </summary>
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4);
		}
	}

	//Five arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5);
		}
	}

	//Six arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}

		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6);
		}
	}

	//Seven arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}
	}

	//Nine arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
		}
	}
	//Eleven arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I,J,K>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
		}
	}
	//Twelve arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I,J,K,L>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		/// <summary>
		/// Same forwarding as the smaller versions, with twelve typed arguments in declared order.
		/// </summary>
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12);
		}
	}
	//thirteen arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I,J,K,L,M>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, arg13);
		}
	}
	//fourteen arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I,J,K,L,M,N>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, arg13, arg14);
		}
	}
	//fifteen arg version
	public class TypeSafeAsyncThreadSwitcher<A,B,C,D,E,F,G,H,I,J,K,L,M,N,O>
	{
		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14, O arg15);
		private ThreadSwitcher _objThreadSwitcher;

		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS){
			_objThreadSwitcher = pTS;			
		}

		public bool SwitchRequired {
			get { return _objThreadSwitcher.SwitchRequired; }
		}
		
		/// <summary>
		/// Widest wrapper: fifteen typed arguments are forwarded in order, and nothing is returned
		/// to the caller.
		/// </summary>
		public void runAsync(func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14, O arg15) {
			_objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, arg13, arg14, arg15);
		}
	}
}
