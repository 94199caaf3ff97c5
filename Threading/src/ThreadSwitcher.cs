using System;
using System.Collections.Generic;
using DaldeNor;

namespace Threading
{
	///<summary>
	///Base class that contains methods for switching the current thread of control
	///to the thread that this instance was created on.  Use this class to get a synchronizer
	///to move control to the thread it was created on.
	/// </summary>
	/// <example>
	///ThreadSynchronizer s = new ThreadSynchronizer("A");//runs Thread A
	/////I am running on Thread B and need to enter a critical section
	///if (s.SwitchRequired)
	///  s.run(criticalMethod);//criticalMethod runs on Thread A
	///</example>
	public abstract class ThreadSwitcher : ErrorReportInvoker
	{
        #region abstract methods
        /// <summary>
        /// Invoke a specific delegate.
        /// </summary>
        /// <param name="del">Delegate to invoke.</param>
        /// <param name="args">Arguments needed for the delegate.</param>
        /// <returns>The object that is retruned.</returns>
        protected abstract object invoke(Delegate del, params object[] args);

        /// <summary>
        /// Invoke a specific Delegate asyncronously.
        /// </summary>
        /// <param name="del">Delegate that needs to run asyncronously.</param>
        /// <param name="args">Arguments needed to invoke the delegate.</param>
        /// <returns>AsyncReturn value is this instance of an IAsyncResult.</returns>
        protected abstract IAsyncResult beginInvoke(Delegate del, params object[] args);

        /// <summary>
        /// The thread that this switcher runs its work on.
        /// </summary>
        public abstract System.Threading.Thread Thread { get; }
        #endregion //abstract methods

        /// <summary>
        /// Runs the delegate with the given arguments on this switcher's thread.
        /// </summary>
        /// <param name="pDel">Delegate</param>
        /// <param name="pArgs">Optional Arguments</param>
        /// <returns></returns>
		public object run(Delegate pDel, params object[] pArgs) 
		{
			try 
			{
				// When called on this switcher's own thread the delegate runs inline, since
				// queuing and waiting would deadlock the thread on itself.
				if (SwitchRequired) {

                    //check for the thread before we try and run something on it
                    if (Thread.IsAlive)
					    return invoke (pDel, pArgs);
                    else
                        return null;
				}
				else 
					return pDel.DynamicInvoke (pArgs);
			}
			catch (Exception ex) {
				// Exceptions are reported through ReportError, never rethrown; the caller only
				// sees null.
				handleException (ex, pDel, pArgs);
				return null;
			}
		}

        /// <summary>
        /// Runs the delegate with the given arguments asyncrounsly on this switcher's thread.
        /// </summary>
        /// <param name="pDel">Delegate</param>
        /// <param name="pArgs">Optional Arguments</param>
		public void runAsync(Delegate pDel, params object[] pArgs) 
		{
			try { 
			
				// A call made while the target thread is not alive is dropped with no report.
				if (SwitchRequired) {
                    //check for the thread before we try and run something on it
                    if (Thread.IsAlive)
					    beginInvoke(pDel, pArgs);
				}
				else 
					pDel.DynamicInvoke(pArgs);
			}
			catch (Exception ex) {
				handleException (ex, pDel, pArgs);
			}
		}

        /// <summary>
        /// Returns whether or not we are on the correct thread or if we need to switch before
        /// any method is run.
        /// </summary>
		public bool SwitchRequired {
			get {
				// Null Thread (a switcher without a thread) always compares unequal, so every call
				// is treated as a switch.
				return (System.Threading.Thread.CurrentThread != Thread);			
			}
		}

        /// <summary>
        /// Return the Thread's Name if one is available, otherwise the managed thread id.
        /// </summary>
		public string ThreadName {
			get {
				try
				{
					if (string.IsNullOrEmpty(Thread.Name))
						return Thread.ManagedThreadId.ToString();
					return Thread.Name.ToString();
				}
				catch (Exception) {
					return "Exception occurred while getting Thread Name";
				}
			}
		}

        /// <summary>
        /// Our default exception handling with an error report event argument.
        /// </summary>
        /// <param name="pEx"></param>
        /// <param name="pDel"></param>
        /// <param name="pArgs"></param>
		protected void handleException(Exception pEx, Delegate pDel, params object[] pArgs) {
			// Built before the try, so the report always holds at least the thread and switcher
			// type.
			string err = "An exception occurred on thread '" + ThreadName + "' in ThreadSwitcher of type '" + this.GetType().ToString() + "'";
			
			try {				
				err += " when executing method '";
				if (pDel != null && pDel.Method != null) 
				{
					err += pDel.Method.Name ;
					err += "' on target '";
					if (pDel.Target != null)
						err += pDel.Target.ToString();
					err += "'";
				}

				// Each argument goes on its own line; null arguments leave an empty line so
				// positions still line up.
				if (pArgs != null && pArgs.Length > 0) {
					err += " with arguments: ";
					err += Environment.NewLine;
					for(int i = 0; i < pArgs.Length; i++) {
						if (pArgs[i] != null)
							err += pArgs[i].ToString() ;
						err += Environment.NewLine;
					}
				}
			}
				//dont let this ecxeption bubble up too
			catch (Exception) {				
			}
            // Code 902 is used for every failure reported by a switcher.
            ReportError(this, new ErrorReportEventArgs(902, err, pEx));
		}

		///<summary>Our default exception handling</summary>
		/// <param name="pEx">Excpetion</param>
		protected void handleException(Exception pEx) {
			string err = "An exception occurred on thread '" + ThreadName + "' in ThreadSwitcher of type '" + this.GetType().ToString() + "'";
			
            ReportError(this, new ErrorReportEventArgs(902, err, pEx));
		}

        #region construstors
        protected ThreadSwitcher()
		{
		
		}
        #endregion //constructors
	}

    ///<summary>This class is used to create new thread synchronizers.  
    ///It maintains a list of thread synchronizers that have been created and provide static 
    ///access to them.</summary>
    public static class ThreadSwitcherFactory
    {
        #region statics

        /// <summary>
        /// instance of the log to use for this class.
        /// </summary>
        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(ThreadSwitcherFactory));

        /// <summary>
        /// Keyed by Thread, so one switcher per thread; Register keeps the first entry for a
        /// thread.
        /// </summary>
        private static Dictionary<System.Threading.Thread, ThreadSwitcher> _dicThreadSynchronizers =
            new Dictionary<System.Threading.Thread, ThreadSwitcher>();
        private static object _objLock = new object();

        private static ThreadSynchronizer _objMainSwitcher = null;
        private static ThreadSwitcher _objGuiSwitcher = null;
        private static ThreadSynchronizer _objShellSwitcher = null;
        private static ThreadSynchronizer _objFSSwitcher = null;
        private static ThreadSynchronizer _objPluginkitSwitcher = null;
        private static int _intWebRequestThreadLimit = 2;
        private static int _intNextFreeThread = 0;
        private static List<ThreadSynchronizer> _lstWebRequestSwitchers = null;

        ///<summary>Initialize our const. around.</summary>
        static ThreadSwitcherFactory() {
            lock (_objLock) {
                // The static constructor runs on first use of the factory, creating these threads
                // then; Start is empty and exists only to force that.
                _objMainSwitcher = ThreadSwitcherFactory.Create("Worker Thread");
                _objShellSwitcher = ThreadSwitcherFactory.Create("Shell Thread");
                _objFSSwitcher = ThreadSwitcherFactory.Create("FSWatcher Thread");
                _objPluginkitSwitcher = ThreadSwitcherFactory.Create("Pluginkit Thread");

                _lstWebRequestSwitchers = new List<ThreadSynchronizer>();
                // Round-robin pool of _intWebRequestThreadLimit switchers; with 2 the rotation is
                // 0, 1, 0, 1.
                for (int i = 0; i < _intWebRequestThreadLimit; i++)
                {
                    ThreadSynchronizer newS = ThreadSwitcherFactory.Create("WebRequest Thread #" + i.ToString());
                    _lstWebRequestSwitchers.Add(newS);
                }
            }
        }
        #endregion

        /// <summary>
        /// starts the factory
        /// </summary>
        public static void Start()
        {

        }

		///<summary>Create a new synchronizer.</summary>
		public static ThreadSynchronizer Create(string pThreadName) {
			//set up an instance of the Thread Synchronizer
			ThreadSynchronizer synchronizer = new ThreadSynchronizer(pThreadName);

            log.Debug("Creating new Thread: \"" + pThreadName + "\"");
			
			//register
			ThreadSwitcherFactory.Register(synchronizer.Thread, synchronizer);

            return synchronizer;
        }
		
		///<summary>Provide access to a primary main thread worker.</summary>
		public static ThreadSynchronizer MainSwitcher {
			get { return _objMainSwitcher; }
		}

		///<summary>Provide access to the shell thread worker.</summary>
		public static ThreadSynchronizer ShellSwitcher {
			get { return _objShellSwitcher; }
		}

		///<summary>Provide access to the file system watcher thread worker.</summary>
		public static ThreadSynchronizer FSSwitcher {
			get { return _objFSSwitcher; }
		}

        ///<summary>Provide access to a pluginkit thread.</summary>
        public static ThreadSynchronizer PluginKit
        {
            get { return _objPluginkitSwitcher; }
        }

        ///<summary>Gets/Sets the gui Switcher to use for the application.</summary>
        public static ThreadSwitcher GuiSwitcher {
            get { return _objGuiSwitcher; }
            set { _objGuiSwitcher = value; }
        }

        ///<summary>Gets the next web request switcher in rotation.</summary>
		public static ThreadSynchronizer NextWebRequestSwitcher {
            get
            {
                ThreadSynchronizer rtnSyncer = null;

                try {
                    lock (_objLock)
                    {
                        // The index advances under the lock so concurrent callers get distinct
                        // switchers in turn.
                        rtnSyncer = _lstWebRequestSwitchers[_intNextFreeThread];
                        if (_intNextFreeThread < (_lstWebRequestSwitchers.Count - 1))
                            _intNextFreeThread++;
                        else
                            _intNextFreeThread = 0;
                    }
                }
                catch (Exception) {
                    //eat it
                }

                // Any failure picking from the pool yields a fresh switcher that is registered but
                // never returned to the pool.
                if (rtnSyncer != null)
                    return rtnSyncer;
                else
                    //this should never happen.
                    return ThreadSwitcherFactory.Create("MultiDelegate Emergency Worker");
            }
		}

		///<summary>Register a thread and it's corresponding thread synchronizer
		///in the factory.</summary>
		public static void Register(System.Threading.Thread pThread, ThreadSwitcher pSynchronizer) {
			lock (_objLock) {
                //check for existing thread
                if (_dicThreadSynchronizers.ContainsKey(pThread))
                    return;

				_dicThreadSynchronizers[pThread] = pSynchronizer;
			}
		}

		///<summary>Return the thread switcher that was created on that thread. If
		///not return null.</summary>
		public static ThreadSwitcher getSwitcherForThread(System.Threading.Thread pThread) {
			lock (_objLock) {
				if (! _dicThreadSynchronizers.ContainsKey(pThread))
					return null;
				return _dicThreadSynchronizers[pThread];
			}
		}

		///<summary>Return the thread switcher for the current thread that we are on.</summary>
		public static ThreadSwitcher getCurrent()
		{
			return getSwitcherForThread(System.Threading.Thread.CurrentThread);
		}

		///<summary>Remove a thread switcher from the list that will be used after cleaning
		///up this thread synchronizer.</summary>
		public static void Dispose(ThreadSwitcher pThreadSyncer) {

			//get the keys from the values where the thread syncers match
			lock (_objLock) {
                //remove with the values
                List<System.Threading.Thread> lstKeys = new List<System.Threading.Thread>();

				foreach (KeyValuePair<System.Threading.Thread, ThreadSwitcher> kv in _dicThreadSynchronizers) {
					// Collected first and removed after, since removing while enumerating the
					// dictionary throws.
					if (kv.Value.Equals(pThreadSyncer))
						lstKeys.Add(kv.Key);
				}

				foreach (System.Threading.Thread t in lstKeys)
					_dicThreadSynchronizers.Remove(t);

				//if it is an IDisposable, handle it!
				if (pThreadSyncer is IDisposable)
					((IDisposable)pThreadSyncer).Dispose();
			}
		}

		///<summary>When we dispose of all ThreadSwitchers, 
        ///need to cleanup what the factory has access too.</summary>
		public static void DisposeAll() {

            List<IDisposable> lstToDispose = new List<IDisposable>();
			lock (_objLock) {
                List<System.Threading.Thread> lstThreads = new List<System.Threading.Thread>();
				foreach (System.Threading.Thread t in _dicThreadSynchronizers.Keys) {                    
                    if (_dicThreadSynchronizers[t] is IDisposable) {
						//if this thread switcher is the main switcher, we dont want to dispose it right now.
						IDisposable ts = (IDisposable)_dicThreadSynchronizers[t];
                        // The main switcher is skipped here and added last, so it is disposed
                        // after every other switcher.
                        if (! ts.Equals(ThreadSwitcherFactory.MainSwitcher)) {
							lstToDispose.Add(ts);
							
							//remove the thread
							lstThreads.Add(t);
						}
					}
				}

				//remove the threads queued for disposal
				foreach (System.Threading.Thread t in lstThreads)
					_dicThreadSynchronizers.Remove(t);

				//get the main thread
                System.Threading.Thread thdMain = MainSwitcher.Thread;

				//queue the main switcher for disposal last
				lstToDispose.Add(ThreadSwitcherFactory.MainSwitcher);
				// Disposal happens after the lock is released; kill can block up to 5 seconds per
				// thread and must not hold the registry lock.
				_dicThreadSynchronizers.Remove(thdMain);
			}

            //dispose of everything outside the lock
            foreach (IDisposable d in lstToDispose)
                d.Dispose();
        }
    }
}
