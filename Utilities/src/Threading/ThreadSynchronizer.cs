/*
 * Runs delegates one at a time, in the order they are queued, on a single dedicated and named
 * worker thread. beginInvoke wraps each delegate and its arguments in a WorkItem, routes that
 * item's unhandled-exception event to handleException, and queues it. The worker loop dequeues
 * each item and calls its CallBack, then blocks on an auto-reset event until more work is queued.
 * invoke combines beginInvoke with endInvoke, which waits on the item's wait handle before reading
 * its returned value. Dispose stops the worker through kill.
 */
using System;
using System.Threading;
using System.Collections;
using System.Security.Permissions;


namespace Utilities.Threading
{
	[SecurityPermission( SecurityAction.Demand, ControlThread = true )]
	public class ThreadSynchronizer : ThreadSwitcher, IDisposable
	{
		#region Class Members

		#region Inner Classes
		/// <summary>
		/// Defines a thread that
		/// executes queued operations
		/// one after another
		/// </summary>
		protected internal class WorkerThread
		{
			/// <summary>
			/// Worker thread where the
			/// queued operations are executed
			/// </summary>
			public Thread _thdThread;

			/// <summary>
			/// Signals the end of the working loop
			/// </summary>
			private bool _blnEndLoop;

			/// <summary>
			/// Guards access to the end loop flag
			/// </summary>
			private Mutex _mtxEndLoopMutex;

			/// <summary>
			/// Signaled when a work item is queued
			/// </summary>
			private AutoResetEvent _objItemAdded;

			/// <summary>
			/// Working queue
			/// </summary>
			private Queue _objWorkItemQueue;

			/// <summary>
			/// Setting the event wakes the worker if it is blocked in run. If kill has already
			/// closed the event, the exception is ignored and the item stays in the queue.
			/// </summary>
			internal void queueWorkItem( WorkItem pWorkItem )
			{
				lock ( _objWorkItemQueue.SyncRoot )
				{
					try
					{
						_objWorkItemQueue.Enqueue( pWorkItem );
						_objItemAdded.Set();
					}
					catch ( ObjectDisposedException )
					{
					}
				}
			}

			internal WorkerThread( string pThreadName )
			{
				_blnEndLoop = false;
				_thdThread = null;
				_mtxEndLoopMutex = new Mutex();
				_objItemAdded = new AutoResetEvent( false );
				_objWorkItemQueue = new Queue();
				createThread( pThreadName );
			}

			/// <summary>
			/// Reads and writes of the flag are serialized through the mutex.
			/// ObjectDisposedException is swallowed because kill closes the mutex after its Join,
			/// even if the worker is still running.
			/// </summary>
			private bool EndLoop
			{
				get
				{					
					bool blnReturn = false;
					try
					{
						_mtxEndLoopMutex.WaitOne();
					}
					catch ( ObjectDisposedException )
					{						
					}
		
					blnReturn = _blnEndLoop;
					
					try
					{
						_mtxEndLoopMutex.ReleaseMutex();
					}
					catch ( ObjectDisposedException )
					{
					}					
					return blnReturn;					
				}
				set
				{
					try
					{
						_mtxEndLoopMutex.WaitOne();
					}
					catch ( ObjectDisposedException )
					{
					}					
					_blnEndLoop = value;					
					try
					{
						_mtxEndLoopMutex.ReleaseMutex();
					}
					catch ( ObjectDisposedException )
					{
					}					    
				}
			}

			/// <summary>
			/// Generates the
			/// working thread and starts it
			/// </summary>
			/// <returns>Generated thread's reference</returns>
			private Thread createThread( string pThreadName )
			{
				//Verify if the thread is already created
				if ( this._thdThread != null ) return this._thdThread;

				//And start it
				ThreadStart thsWorker = new ThreadStart( run );
				_thdThread = new Thread( thsWorker );
				_thdThread.Name = pThreadName;
				_thdThread.Start();		
				return _thdThread;
			}
            
            private bool QueueEmpty 
            { 
                get
                {
                    lock (_objWorkItemQueue.SyncRoot)
                    {
                        if(_objWorkItemQueue.Count > 0) 
                            return false;
                        else 
                            return true;
                    }
                }
            }
            
            /// <summary>
            /// Only run calls this, so only the worker thread ever dequeues. A non-empty result
            /// from QueueEmpty therefore still holds when Dequeue runs, even though the check and
            /// the dequeue take the lock separately.
            /// </summary>
            private WorkItem GetNext()
            {
                if ( QueueEmpty ) return null;
                
                WorkItem wrkReturn;
                lock (_objWorkItemQueue.SyncRoot)
                {
                    wrkReturn = (WorkItem) _objWorkItemQueue.Dequeue();
                }
                return wrkReturn;
                
            }

			/// <summary>
			/// Executes the working
			/// method of the given
			/// thread
			/// </summary>
			private void run()
			{
				while (!EndLoop)
				{
                    while(!QueueEmpty)
                    {
						// The stop flag is rechecked before each item, so kill stops the worker
						// between items and leaves the rest of the queue unrun.
						if ( EndLoop ) return;
						WorkItem workItem = GetNext();
						workItem.CallBack();
					};

					//Canonical example for an
					//auto reset event
					try
					{
						// A Set made while the worker was busy stays signaled, so this wait
						// returns at once and the outer loop rechecks EndLoop.
						_objItemAdded.WaitOne();
					}
					catch ( ObjectDisposedException )
					{			
					}
				}; 
			}

			/// <summary>
			/// Ends the current loop on 
			/// the working thread
			/// </summary>
			public void kill()
			{
				// A thread that has already finished returns here without closing the mutex or the
				// event.
				if ( _thdThread.IsAlive == false ) return;
				EndLoop = true;
				// Wakes the worker from WaitOne so it sees the stop flag.
				_objItemAdded.Set();
                

				// When kill runs on the worker itself, for example from a queued Dispose, Join
				// would wait on its own thread, so the thread is aborted instead.
				if (_thdThread == Thread.CurrentThread)
				{
					_thdThread.Abort();
					return;
				}

				// Waits at most 5000 ms; the handles are closed afterwards whether or not the
				// worker has ended.
				_thdThread.Join( 5000 );
					
				if ( _mtxEndLoopMutex != null )
					_mtxEndLoopMutex.Close();
				if ( _objItemAdded != null )
					_objItemAdded.Close();
			}

		}
		#endregion

		/// <summary>
		/// Wait limit for endInvoke, in milliseconds: 360000 ms is six minutes.
		/// </summary>
		private int _intTimeOut = 360000;
		
		/// <summary>
		/// Worker thread where the
		/// queued operations are executed
		/// </summary>
		private WorkerThread _objWorkerThread;
		#endregion

		#region Class Constructors
		public ThreadSynchronizer( string pThreadName )
		{
			_objWorkerThread = new WorkerThread( pThreadName );
		}
		#endregion

		#region Destructors
		~ThreadSynchronizer()
		{
		}

		#endregion

		#region Class Properties
		public override Thread Thread
		{
			get
			{
				if ( _objWorkerThread != null )
					return _objWorkerThread._thdThread;
				else
					return null;
			}
		}
		#endregion

		#region Class Methods

		#region Public Methods	

		public void Dispose()
		{
			_objWorkerThread.kill();
		}

		protected override IAsyncResult beginInvoke( Delegate pMethod, params object[] pArgs )
		{
			WorkItem objResult = new WorkItem( null, pMethod, pArgs );
			objResult.unhandledExceptionOcurred += new ExceptionEventHandler( WorkItem_UnhandledExceptionOcurred );
			_objWorkerThread.queueWorkItem( objResult );
			return objResult;
		}

		/// <summary>
		/// Blocks the caller until the worker has run the item or the timeout passes.
		/// </summary>
		protected override object invoke( Delegate pMethod, params object[] pArgs )
		{
			IAsyncResult objResult;
			objResult = beginInvoke( pMethod, pArgs );

			return endInvoke( objResult );
		}

		private void WorkItem_UnhandledExceptionOcurred( object sender, Exception e, Delegate del, params object[] args )
		{
			handleException( e, del, args );
		}

		public object endInvoke( IAsyncResult pResult )
		{
			// The result of the bounded wait is not checked; MethodReturnedValue is read whether
			// the handle was signaled or the wait timed out.
			pResult.AsyncWaitHandle.WaitOne( _intTimeOut );
			WorkItem objResult;
			objResult = (WorkItem)pResult;
			return objResult.MethodReturnedValue;
		}

		#endregion

		#endregion

	}
}
