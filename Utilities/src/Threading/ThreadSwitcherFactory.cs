using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Utilities.ErrorReporting;
using System.Net;

namespace Utilities.Threading
{
// ReSharper disable InconsistentNaming
    /// <summary>
    /// Thread factory to create new instances of Switchers and providing unique
    /// switchers for each thread. (= singleton with special get and create method).
    /// </summary>
    public static class ThreadSwitcherFactory
// ReSharper restore InconsistentNaming
    {
        #region Logger

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ThreadSwitcherFactory));

        #endregion Logger

        #region private static members

        /// <summary>
        /// Holds relation of threads to their switchers. Each thread can have
        /// exactly one switcher.
        /// </summary>
        private static Dictionary<Thread, ThreadSwitcher> _dicThreadSynchronizers = new Dictionary<Thread, ThreadSwitcher>();

        /// <summary>
        /// A global lock object.
        /// </summary>
        private static object _objLock = new object();

        /// <summary>
        /// The switcher for the logic thread.
        /// </summary>
		private static ThreadSynchronizer _objMainSwitcher;

        /// <summary>
        /// The switcher for the ui thread.
        /// </summary>
        private static ThreadSwitcher _objGuiSwitcher;

        /// <summary>
        /// The maximal amount of web request threads simultaneously
        /// created in the WebRequestSwitcher.
        /// </summary>
        private static int _intWebRequestThreadLimit = ServicePointManager.DefaultConnectionLimit;

        /// <summary>
        /// The next free thread for a web request.
        /// </summary>
        private static int _intNextFreeThread = 0;

        /// <summary>
        /// The web request switchers, handed out in turn.
        /// </summary>
        private static List<ThreadSynchronizer> _lstWebRequestSwitchers = null;

        #endregion private static members

        #region constructor

        /// <summary>
        /// Static constructor. Sets the main and ui thread switchers and the
        /// web request switchers.
        /// </summary>
        static ThreadSwitcherFactory()
        {
            // set main thread switcher
            lock (_objLock)
            {
                // Must run before the web request switchers are created, so the main switcher is
                // the first entry placed in the thread map. Create takes _objLock again on this
                // thread through Register, which is allowed because C# locks are re-entrant.
                _objMainSwitcher = Create("Worker Thread");

                // set web request switchers
                _lstWebRequestSwitchers = new List<ThreadSynchronizer>();
                // One switcher per allowed connection, reading
                // ServicePointManager.DefaultConnectionLimit once when the class is first used. If
                // that value is 0, the list stays empty and every request falls through to the
                // emergency worker.
                for (int i = 0; i < _intWebRequestThreadLimit; i++)
                {
                    ThreadSynchronizer webReqSwitcher = Create("WebRequest Thread #" + i);
                    _lstWebRequestSwitchers.Add(webReqSwitcher);
                }
            }
        }

        #endregion constructor

        #region public static Properties/Methods

        #region Create and register

        /// <summary>
        /// Creates and registers a new thread synchronizer.
        /// </summary>
        /// <param name="pThreadName">The name of the target thread.</param>
        public static ThreadSynchronizer Create(string pThreadName)
        {
            // The synchronizer's thread has to exist before it can be registered, since Register
            // uses ts.Thread as the key.
            ThreadSynchronizer ts = new ThreadSynchronizer(pThreadName);
            log.Debug("Creating new Thread: \"" + pThreadName + "\"");
            // Register never replaces an existing entry, so a thread that already has a switcher
            // keeps the first one.
            Register(ts.Thread, ts);
            return ts;
        }

        #endregion Create and register
        #region Get Switchers

        /// <summary>
        /// Getter for the switcher for the logic thread.
        /// </summary>
        public static ThreadSynchronizer MainSwitcher
        {
            get { return _objMainSwitcher; }
        }

        /// <summary>
        /// Getter and setter for the switcher for the gui thread.
        /// </summary>
        public static ThreadSwitcher GuiSwitcher
        {
            get { return _objGuiSwitcher; }
            set { _objGuiSwitcher = value; }
        }

        /// <summary>
        /// Getter for the next free switcher for a web request.
        /// </summary>
        public static ThreadSynchronizer NextWebRequestSwitcher
        {
            get
            {
                ThreadSynchronizer result = null;
                try
                {
                    lock (_objLock)
                    {
                        // Hands the switchers out round robin under the lock. For example, with
                        // three switchers the indexes go 0, 1, 2, 0, and so on.
                        result = _lstWebRequestSwitchers[_intNextFreeThread];

                        // The index wraps back to 0 after the last entry, so it always stays
                        // within 0 to Count - 1 as long as the list is not empty.
                        if (_intNextFreeThread < _lstWebRequestSwitchers.Count - 1)
                        {
                            _intNextFreeThread = _intNextFreeThread + 1;
                        }
                        else
                        {
                            _intNextFreeThread = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    // Nothing to do.
                }

                if (result != null)
                {
                    return result;
                }

                // Each call that reaches this line creates and registers a new thread. That thread
                // is not added to the rotation list, so it is only released by Dispose or
                // DisposeAll.
                return Create("MultiDelegate Emergency Worker");
            }
        }

        #endregion Get Switchers


        #region Register

        /// <summary>
        /// Register a thread to a synchronizer without instantiating a new
        /// synchronizer.
        /// </summary>
        /// <param name="pThread">The thread.</param>
        /// <param name="pSynchronizer">The synchronizer.</param>
        public static void Register(Thread pThread, ThreadSwitcher pSynchronizer)
        {
            lock (_objLock)
            {
                // The first registration for a thread wins, and any later call for the same thread
                // is ignored.
                if (_dicThreadSynchronizers.ContainsKey(pThread))
                {
                    return;
                }

                _dicThreadSynchronizers[pThread] = pSynchronizer;
            }
        }

        /// <summary>
        /// Find the registered Synchronizer for a thread.
        /// </summary>
        /// <param name="pThread">The thread.</param>
        /// <returns>
        /// Returns the Synchronizer for the specified thread if one has been
        /// registered; null otherwise.
        /// </returns>
        public static ThreadSwitcher getSwitcherForThread(Thread pThread)
        {
            lock (_objLock)
            {
                // The ContainsKey check lets an unregistered thread return null instead of
                // throwing KeyNotFoundException.
                return (_dicThreadSynchronizers.ContainsKey(pThread)
                            ? _dicThreadSynchronizers[pThread]
                            : null);
            }
        }

        /// <summary>
        /// Convenience method to get the synchronizer for the current thread.
        /// </summary>
        /// <returns>
        /// Returns the Synchronizer registered for the current thread
        /// (=Thread.CurrentThread).
        /// </returns>
        public static ThreadSwitcher getCurrent()
        {
            // Returns null on a thread that has no registered switcher, such as a thread the
            // factory did not create.
            return getSwitcherForThread(Thread.CurrentThread);
        }

        #endregion Register

        /// <summary>
        /// Disposes a given ThreadSwitcher. This method should be called, if a ThreadSwitcher is no longer needed
        /// since the resources it holds won't be released until it's Dispose() method is called.
        /// </summary>
        /// <param name="pThreadSyncer">The ThreadSwitcher to be disposed.</param>
        public static void Dispose(ThreadSwitcher pThreadSyncer)
        {
            lock (_objLock)
            {
                // Keys are gathered first because removing entries while enumerating the
                // dictionary would throw. One switcher can be registered to several threads, and
                // all of those mappings are removed.
                List<Thread> lstToBeRemoved = new List<Thread>();
                foreach (KeyValuePair<Thread, ThreadSwitcher> kvp in _dicThreadSynchronizers)
                {
                    if (kvp.Value.Equals(pThreadSyncer))
                    {
                        lstToBeRemoved.Add(kvp.Key);
                    }
                }
                foreach (Thread pThread in lstToBeRemoved)
                {
                    _dicThreadSynchronizers.Remove(pThread);
                }
                // Disposal happens while _objLock is held. A Dispose that waits on a thread which
                // itself needs this lock could block.
                if (pThreadSyncer is IDisposable)
                {
                    ((IDisposable)pThreadSyncer).Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes all ThreadSwitchers registered here, the main thread switcher last.
        /// </summary>
        public static void DisposeAll()
        {
            // The disposables are collected under the lock but disposed after it is released, so a
            // switcher thread that calls into the factory while shutting down cannot deadlock on
            // _objLock.
            List<IDisposable> lstToDispose = new List<IDisposable>();

            lock (_objLock)
            {
                List<Thread> lstToBeRemoved = new List<Thread>();
                foreach (Thread pThread in _dicThreadSynchronizers.Keys)
                {
                    if (_dicThreadSynchronizers[pThread] is IDisposable)
                    {
                        IDisposable synchronizer = (IDisposable)_dicThreadSynchronizers[pThread];
                        // The main switcher is skipped here so that it can be appended last. That
                        // way it is disposed after every other switcher.
                        if (!synchronizer.Equals(MainSwitcher))
                        {
                            lstToDispose.Add(synchronizer);
                            lstToBeRemoved.Add(pThread);
                        }
                    }
                }
                foreach (Thread pThread in lstToBeRemoved)
                {
                    _dicThreadSynchronizers.Remove(pThread);
                }

                // at last: remove main thread
                Thread tMain = MainSwitcher.Thread;
                // The main switcher is added even when its thread is no longer in the map, so it
                // is always disposed at the end.
                lstToDispose.Add(MainSwitcher);
                _dicThreadSynchronizers.Remove(tMain);
            }
            foreach (IDisposable toDispose in lstToDispose)
            {
                toDispose.Dispose();
            }
        }

        #endregion public static Properties/Methods
    }
}
