/*
 * Keeps one process-wide flag saying whether the server can be reached, by fetching a watcher URL
 * and treating a positive integer in the body as online. Checks are started by run(), by network
 * changes, by sync job and pipe events that contradict the current flag, and, while offline, by a
 * repeating timer. checkConnectionAsync moves to the main thread and starts an asynchronous
 * request through CheckConnectionState. CheckConnectionStateComplete then sets Connected, whose
 * setter raises connectionChanged and starts or stops the timer only when the value actually
 * flips. stop() undoes what run() registered.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using BelnoZo.Business.Pipe;
using BelnoZo.Business.Syncing;
using Utilities;
using Utilities.ErrorReporting;
using Utilities.Threading;

namespace BelnoZo.Business.ConnectionWatcher
{
    /// <summary>
    /// Carries the connection state after the change.
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        private Boolean _bConnected;
        public ConnectionEventArgs(Boolean pConnected)
        {
            _bConnected = pConnected;
        }
        
        /// <summary>
        /// Allows get access to Connected property
        /// </summary>
        public Boolean Connected
        {
            get
            {
                return _bConnected;
            }
        }
    }
    
    public class ConnectionWatcher
    {
        #region Events
        public event ConnectionChangedEventHandler connectionChanged;
        /// <summary>
        /// Called only from the Connected setter after a real change, so each event marks a
        /// transition.
        /// </summary>
        private void onConnectionChanged()
        {
            log.Info("Connection Status Changed. Connected = " + _bConnected);
            if (connectionChanged != null)
                connectionChanged(this, new ConnectionEventArgs(_bConnected));
        }
        #endregion

        #region Properties
        private static ConnectionWatcher _objConnectionWatcher = null;
        /// <summary>
        /// Creates the instance on the first call; every later call returns that same object.
        /// </summary>
        public static ConnectionWatcher getInstance()
        {
            if (_objConnectionWatcher == null)
                _objConnectionWatcher = new ConnectionWatcher();
            return _objConnectionWatcher;
        }

        /// <summary>
        /// Protected, so instances come from getInstance or from a subclass, which can override the
        /// virtual registration and request hooks.
        /// </summary>
        protected ConnectionWatcher()
        {
        }

        /// <summary>
        /// Allows get/set access to Connected property
        /// </summary>
        public Boolean Connected
        {
            get
            {
                return _bConnected;
            }
            // Assigning the current value does nothing. Going offline starts the periodic timer,
            // sets AskProxyCredentials and runs one immediate recheck; going online stops the
            // timer.
            protected set
            {
                Boolean _bOldValue = _bConnected;
                _bConnected = value;
                if(_bOldValue != _bConnected)
                {
                    onConnectionChanged();

                    if (!_bConnected)
                    {
                        startTimer();
                        log.Info("Connection changed from connected to not connected -> immediately rechecking the connection once for proxy detection");
                        Settings.AskProxyCredentials = true;
                        checkConnectionAsync();
                    }
                    else
                        stopTimer();
                }
            }
        }
        /// <summary>
        /// Starts false, so a first successful check is a flip that raises connectionChanged. A
        /// failed first check changes nothing, fires no event and leaves the timer unstarted.
        /// </summary>
        private Boolean _bConnected;
        #endregion

        #region Fields
        private static int _lMonitorInterval = 60000;   // 1 minute default
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConnectionWatcher));
        /// <summary>
        /// Static, so every instance shares the count. It counts sync job noConnection reports
        /// received while online and is cleared by a successful sync or a network change.
        /// </summary>
        private static int _intSSHFailures = 0;
        private System.Timers.Timer _objTimer;  // don't make this static! it will override all running timers then!
        #endregion

        private void startTimer()
        {
            // The timer is created once and then reused; System.Timers.Timer repeats by default,
            // so once enabled it fires every _lMonitorInterval milliseconds until stopTimer
            // disables it.
            if (_objTimer == null)
            {
                _objTimer = new System.Timers.Timer(_lMonitorInterval);
                _objTimer.Elapsed +=new ElapsedEventHandler(_objTimer_Elapsed);
            }
            _objTimer.Enabled = true;
        }

        /// <summary>
        /// Raised on a thread-pool thread; checkConnectionAsync moves the work to the main thread
        /// itself.
        /// </summary>
        private void _objTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            log.Info("COW timer elapsed: Rechecking Connection...");
            checkConnectionAsync();
        }

        private void stopTimer()
        {
            if (_objTimer != null)
                _objTimer.Enabled = false;
        }

        /// <summary>
        /// Handlers are registered before the first check, so events raised while that check runs
        /// already reach this watcher.
        /// </summary>
        public void run()
        {
            StartNetworkMonitor();
            RegisterPipeEventHandlers();
            RegisterSyncJobEventHandlers();
            log.Info("Checking initial Connection...");
            checkConnectionAsync();
        }
        /// <summary>
        /// Leaves Connected at its last value; only the timer and the event subscriptions are shut
        /// down.
        /// </summary>
        public void stop()
        {
            StopNetworkMonitor();
            UnregisterPipeEventHandlers();
            UnregisterSyncJobEventHandlers();
            stopTimer();
            log.Info("Stopped the connectionwatcher");
        }

        #region Event Registration
        protected virtual void StartNetworkMonitor()
        {
            Utilities.NetworkMonitor.networkChanged += new EventHandler(NetworkMonitor_networkChanged);
            Utilities.NetworkMonitor.run();
        }
        protected virtual void StopNetworkMonitor()
        {
            // Removing with a freshly created delegate works because delegates compare equal by
            // target and method.
            Utilities.NetworkMonitor.networkChanged -= new EventHandler(NetworkMonitor_networkChanged);
            Utilities.NetworkMonitor.stop();
        }
        protected virtual void RegisterSyncJobEventHandlers()
        {
            SyncJob.noConnection += new EventHandler(SyncJob_noConnection);
            SyncJob.successfulConnection += new EventHandler(SyncJob_SuccessfulConnection);
        }
        protected virtual void UnregisterSyncJobEventHandlers()
        {
            SyncJob.noConnection -= new EventHandler(SyncJob_noConnection);
            SyncJob.successfulConnection -= new EventHandler(SyncJob_SuccessfulConnection);
        }
        protected virtual void RegisterPipeEventHandlers()
        {
            Pipe.Pipe.OnPipePostFailed += new Pipe.Pipe.PipePostFailed(Pipe_OnPipePostFailed);
            Pipe.Pipe.OnPipePostSuccess += new Pipe.Pipe.PipePostSuccess(Pipe_OnPipePostSuccess);
        }
        protected virtual void UnregisterPipeEventHandlers()
        {
            Pipe.Pipe.OnPipePostFailed -= new Pipe.Pipe.PipePostFailed(Pipe_OnPipePostFailed);
            Pipe.Pipe.OnPipePostSuccess -= new Pipe.Pipe.PipePostSuccess(Pipe_OnPipePostSuccess);
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Ignored while offline. With MaxSSHNoConnectionCount 3, reports one to three each trigger
        /// a recheck. The fourth makes the count 4, which exceeds 3, and sets Connected to false
        /// directly without an HTTP check; the count is not reset here.
        /// </summary>
        protected void SyncJob_noConnection(object sender, EventArgs e)
        {
            if (Connected)
            {
                _intSSHFailures++;
                if (_intSSHFailures > Settings.MaxSSHNoConnectionCount)
                {
                    log.Info("SyncJob reported noConnection. SSH noConnection limit [" + Settings.MaxSSHNoConnectionCount +
                                       "] has been exceeded.");
                    Connected = false;
                }
                else
                {
                    log.Info("SyncJob reported noConnection, Rechecking Connection...");
                    checkConnectionAsync();
                }
            }
        }
        /// <summary>
        /// A successful sync clears the failure count, but the flag only returns to true after a
        /// confirming HTTP check.
        /// </summary>
        protected void SyncJob_SuccessfulConnection(object sender, EventArgs e)
        {
            if (_intSSHFailures != 0)
            {
                log.Info("SyncJob reported successful Connection. Resetting SSH NoConnection count.");
                _intSSHFailures = 0;
            }


            if (!Connected)
            {
                log.Info("SyncJob reported successful Connection. Rechecking Connection...");
                checkConnectionAsync();
            }
        }
        /// <summary>
        /// Pipe events trigger a recheck only when they contradict the flag: a success while
        /// offline, or a failure while online.
        /// </summary>
        protected void Pipe_OnPipePostSuccess(object sender)
        {
            if (!Connected)
            {
                log.Info("Pipe reported successful post, Rechecking Connection...");
                checkConnectionAsync();
            }
        }
        protected void Pipe_OnPipePostFailed(object sender)
        {
            if (Connected)
            {
                log.Info("Pipe reported failed post, Rechecking Connection...");
                checkConnectionAsync();
            }
        }
        /// <summary>
        /// Rechecks whatever the current flag is.
        /// </summary>
        protected void NetworkMonitor_networkChanged(object sender, EventArgs e)
        {
            log.Info("NA reported a network change, Resetting SSH NoConnection Count and rechecking Connection...");
            _intSSHFailures = 0;
            checkConnectionAsync();
        }
        #endregion

        #region Check Connection
        /// <summary>
        /// When called off the main thread, for example from the timer or an event, it re-queues
        /// itself on the main switcher and returns. The proxy lookup and the start of the request
        /// therefore happen on that thread.
        /// </summary>
        public void checkConnectionAsync()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired == true)
            {
                switcher.runAsync(checkConnectionAsync);
                return;
            }

            WebRequestArgs argsRequest = new WebRequestArgs(Settings.ConnectionWatcherUrl, ProxyManager.getProxy(Settings.ConnectionWatcherUrl, true, Settings.ProxyAutodetection));
            WebRequestWorker<WebRequestArgs, String> task = GetWebRequestWorker();
            // The completion callback is registered before RunAsync is called;
            // CheckConnectionStateComplete receives the result string and any exception.
            task.executeOnComplete(CheckConnectionStateComplete);
            task.RunAsync(CheckConnectionState, argsRequest);
        }

        /// <summary>
        /// Virtual factory for the worker, so a subclass can supply its own.
        /// </summary>
        protected virtual WebRequestWorker<WebRequestArgs, String> GetWebRequestWorker()
        {
            WebRequestWorker<WebRequestArgs, String>
                task = new WebRequestWorker<WebRequestArgs, string>();

            return task;
        }

        /// <summary>
        /// Performs a blocking GET and returns the body, or an empty string on any failure, so an
        /// empty result always means offline. GetResponse throws WebException for non-success
        /// statuses such as 407, and that is swallowed like socket errors. Other exceptions are
        /// reported before the method returns empty.
        /// </summary>
        protected virtual String CheckConnectionState(WebRequestArgs pArgs)
        {
            HttpWebRequest objWebRequest = (HttpWebRequest)WebRequest.Create(pArgs.Url);
            objWebRequest.UserAgent = ".NET browser";
            if (pArgs.Proxy != null)
                objWebRequest.Proxy = pArgs.Proxy;
            objWebRequest.Timeout = Settings.WebRequestTimeOut;
			// Turns off the Expect: 100-continue handshake on the service point for this URL,
			// which also applies to other requests to the same host.
			objWebRequest.ServicePoint.Expect100Continue = false;
            if (Settings.AuthenticationType == AuthenticationType.Kerberos)
            {
                objWebRequest.Credentials = CredentialCache.DefaultCredentials;
            }
            HttpWebResponse objWebResponse = null;
            String strResponse = null;
			try
			{
                objWebResponse = (HttpWebResponse)objWebRequest.GetResponse();

                // The body is decoded as UTF-8 whatever charset the response declares.
                StreamReader strReader = new StreamReader(objWebResponse.GetResponseStream(), Encoding.UTF8);

                strResponse = strReader.ReadToEnd();
                objWebResponse.Close();
			}
            catch(WebException)
            {
                // explicitly ignored, proxy authentication required happens here.. -> connection failure
            }
            catch (SocketException)
            {
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.GeneralException, "An exception occurred while checking connection state.", ex);
            }
            finally
            {
                if(objWebResponse != null)
                    objWebResponse.Close();
            }
            if (strResponse == null)
                strResponse = "";
            return strResponse;
        }
        /// <summary>
        /// When the worker reports an exception, Connected keeps its previous value and only the
        /// log line runs. Otherwise the body decides: "1" or " 2 " give true, because int.Parse
        /// allows surrounding whitespace, and "0" or "-1" give false. Non-numeric or overflowing
        /// text makes int.Parse throw, which also yields false.
        /// </summary>
        private void CheckConnectionStateComplete(String pResponse, Exception pEx)
        {
            if (pEx == null)
            {
                if (String.IsNullOrEmpty(pResponse))
                {
                    Connected = false;
                }
                else
                {
                    try
                    {
						Connected = int.Parse(pResponse) > 0;
                    }
                    catch
                    {
                        Connected = false;
                    }
                }
            }
			log.Info("--> checkConnection() : Connected = " + Connected);
		}
        /// <summary>
        /// Immutable pair handed to the worker; Proxy may be null, in which case
        /// CheckConnectionState leaves the request's default proxy in place.
        /// </summary>
        public class WebRequestArgs
        {
            private string _strUrl;
            private WebProxy _objProxy;

            public WebRequestArgs(string pUrl, WebProxy pProxy)
            {
                _strUrl = pUrl;
                _objProxy = pProxy;
            }
            public string Url
            {
                get
                {
                    return _strUrl;
                }
            }
            public WebProxy Proxy
            {
                get
                {
                    return _objProxy;
                }
            }
        }
        #endregion
    }
}
