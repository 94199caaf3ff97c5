/*
 * Provides an inactivity watchdog built on a one-shot System.Timers.Timer. After Start, if Reset
 * is not called within the timeout, TimeoutReceived is raised once on a thread-pool thread. Reset
 * restarts the countdown by stopping and then starting the timer. Dispose unhooks and releases the
 * timer; after that the timer reference is null, so Start, Stop and Reset do nothing.
 */
using System;
using System.Timers;

namespace Connection.WebSocketSharp.KeepAlive.Client
{
    internal class ClientKeepAliveMonitor : IDisposable, IClientKeepAliveMonitor
    {
        #region Variables
        private System.Timers.Timer _objKeepAliveTimer = null;
        private bool _blnDisposed = false;
        #endregion

        #region ISupervisor
        public event EventHandler TimeoutReceived;
        #endregion

        #region Constructor
        /// <summary>
        /// pTimeOut is in milliseconds. Because AutoReset is false, the timer fires at most once
        /// for each Start or Reset.
        /// </summary>
        public ClientKeepAliveMonitor(double pTimeOut)
        {
            _objKeepAliveTimer = new System.Timers.Timer(pTimeOut)
            {
                AutoReset = false
            };
            _objKeepAliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(ObjKeepAliveTimerSender_Elapsed);
        }
        #endregion

        #region Public Methods
        public void Start()
        {
            if (_objKeepAliveTimer != null)
            {
                _objKeepAliveTimer.Start();
            }
        }

        public void Stop()
        {
            if (_objKeepAliveTimer != null)
            {
                _objKeepAliveTimer.Stop();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs on a thread-pool thread, so TimeoutReceived handlers run at the same time as the
        /// caller's own code.
        /// </summary>
        private void ObjKeepAliveTimerSender_Elapsed(object sender, ElapsedEventArgs e)
        {
            TimeoutReceived?.Invoke(this, new EventArgs());
        }
        #endregion

        #region ResetKeepAlive

        /// <summary>
        /// Any exception raised while restarting the timer is swallowed, and the countdown may then
        /// stay stopped.
        /// </summary>
        public void Reset()
        {
            try
            {
                this.Stop();
                this.Start();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Dispose pattern

        public void Dispose()
        {
            Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_blnDisposed)
                return;

            if (disposing)
            {
                if (_objKeepAliveTimer == null)
                    return;
                try
                {
                    // A new delegate for the same method and target compares equal, so this
                    // removes the handler added in the constructor.
                    _objKeepAliveTimer.Elapsed -= new System.Timers.ElapsedEventHandler(ObjKeepAliveTimerSender_Elapsed);
                    _objKeepAliveTimer.Stop();
                    _objKeepAliveTimer.Dispose();
                    _objKeepAliveTimer = null;
                }
                catch
                {
                    // don't handle the cleanup exceptions
                }
            }

            _blnDisposed = true;
        }

        ~ClientKeepAliveMonitor()
        {
            // The finalizer passes false, so it only sets the disposed flag and does not touch the
            // managed timer.
            this.Dispose(false);
        }
        #endregion
    }
}
