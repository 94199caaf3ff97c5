using System;
using System.Collections.Generic;
using System.ComponentModel;
using SendMessageUtilities;
using SendMessageUtilities.WinForms;
using System.Threading;

namespace Dornevio.DashboardApi
{
    /// <summary>
    /// Sends one request to the receiver named in Initialize and waits for the reply, which comes
    /// back on a listener named after the request id. Each instance may send only one request.
    /// </summary>
    public class DashboardApiTask : IDashboardApiTask
    {
        #region Events
        public event ResponseReceivedEventHandler ResponseReceived;
        #endregion Events

        #region Private Members

        private IDashboardApiRequest _objRequest = null;
        /// <summary>
        /// Timeout in milliseconds; getResponse polls every 10 ms, so 3000 allows about 300 checks.
        /// </summary>
        private int _intTimeOut = 3000;                     /// the max amount of time to wait for the underlying software to reply..
        /// <summary>
        /// Lowered by one on each retry, so with 3 a request is sent at most four times.
        /// </summary>
        private int _intAutoRetryOnTimeOut = 3;             /// If auto retry is initiated, retry this many times..   
        private static string _strRemoteReceiverName = string.Empty;
        /// <summary>
        /// Shared across all tasks and threads: the key is a request id and the value stays null
        /// until the reply arrives.
        /// </summary>
        private static Dictionary<Guid, IDashboardApiResponse> _dicWaitingRequests = new Dictionary<Guid, IDashboardApiResponse>();
        private static IpcClient _objIpcClient = new IpcClient();
        #endregion Private Members

        #region Properties

        /// <summary>
        /// The Maximum amount of time we will wait for the Response to a request.
        /// if a response is not returned before this time is up, we will give up waiting..
        /// </summary>
        /// <value>the timeout in milliseconds.</value>
        /// <returns>the timeout in milliseconds.</returns>
        public int TimeOut
        {
            set
            {
                _intTimeOut = value;
            }
            get
            {
                return _intTimeOut;
            }
        }

        /// <summary>
        /// if timeout is hit, and this is larger than 0, it will
        /// automatically retry. 
        /// Note that this value is only set to zero if you do not
        /// wish to use autoretry at all.
        /// When the task is retried, the value is deincremented, so don't
        /// expect it to be the same later, however. This is you solution tracking
        /// if you'r retrying on your own..
        /// </summary>
        public int AutoRetryOnTimeOut
        {
            set
            {
                _intAutoRetryOnTimeOut = value;
            }
            get
            {
                return _intAutoRetryOnTimeOut;
            }
        }

        /// <summary>
        /// checks whether the remote receiver that was set by calling
        /// DashboardApiTask.Initialize() is available.
        /// </summary>
        public static bool RemoteReceiverAvailable
        {
            get
            {
                return receiverAvailable(_strRemoteReceiverName);
            }
        }
        #endregion Properties

        #region Local Methods

        /// <summary>
        ///  checks whether the specified receiver is available.
        /// </summary>
        /// <param name="pReceiverName">name of the receiver process to check for.</param>
        /// <returns>true if found, false if not found.</returns>
        private static bool receiverAvailable(string pReceiverName)
        {
            if (_objIpcClient.find(pReceiverName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Local Methods

        #region Public Methods

        /// <summary>
        /// Initializes the DashboardApiTask class - the remote receiver is what
        /// the API will send its requets to. 
        /// Before you can send data between processes, you must therefore call
        /// this static method. Also the WorkOnlineClientSoftware must be running
        /// for the communication to be successful.
        /// </summary>
        /// <param name="pRemoteReceiverName"></param>
        public static void Initialize(string pRemoteReceiverName)
        {
            _strRemoteReceiverName = pRemoteReceiverName;
        }

        /// <summary>
        /// This is where responses arrive...
        /// </summary>
        /// <param name="pIpcData">the incoming data..</param>
        private void IpcListener_ipcData(IpcData pIpcData)
        {
            // Code 22 is the same message code that send uses for outgoing requests; other codes
            // are ignored.
            if (pIpcData.Code == 22)
            {
                string strString = pIpcData.Data;

                if (!string.IsNullOrEmpty(strString))
                {
                    // A plain text check for the opening tag; the response constructor does the
                    // real parsing.
                    if (strString.Contains("<" + BaseDashboardApiResponse._cstrRootTag + ">")) // got valid xml..
                    {
                        IDashboardApiResponse objResponse = null;

                        // The type of reply follows the task name; tasks not listed here get only
                        // Status and Message.
                        if (_objRequest.Task.Equals("GetActiveFileservers"))
                        {
                            objResponse = new GetActiveFileserversDashboardApiResponse(_objRequest.RequestId, strString);
                        }
                        else if (_objRequest.Task.Equals("GetPrideRia"))
                        {                            
                            objResponse = new GetPrideRiaDashboardApiResponse(_objRequest.RequestId, strString);
                        }
                        else
                        {
                            objResponse = new BaseDashboardApiResponse(_objRequest.RequestId, strString);
                        }
                        // A reply whose id is not waiting, for example one that arrives after a
                        // timeout, is dropped.
                        handleResponse(objResponse);

                    }
                }
            }
        }

        /// <summary>
        /// The DashboardApiTask.sendRequest() does the actual sending/receiving of an API request..
        /// (Or lack thereof..)
        /// </summary>
        /// <param name="pRequest">the Request to send.</param>
        /// <returns>a response object.</returns>
        public IDashboardApiResponse sendRequest(IDashboardApiRequest pRequest)
        {
            IDashboardApiResponse objResponse = null;
            // a new api request is ready to be fired at DCS

            IpcListener objListener = prepareRequest(pRequest);

            try
            {
                objResponse = send(objListener);
            }
            catch (Exception pE)
            {
                objResponse = new BaseDashboardApiResponse((int)ApiStatusCode.ApiError_Exception, "An error occurred while sending the request. " + Environment.NewLine + pE.Message, _objRequest.RequestId);
            }

            if (objResponse != null)
            {
                if (objResponse.Status == (int)ApiStatusCode.ApiError_TimedOut)
                {
                    log4net.LogManager.GetLogger(typeof(DashboardApiTask)).Error("Request Timed out....");
                    // Each retry clears _objRequest so that prepareRequest accepts the same
                    // request again; the request id is unchanged.
                    if (AutoRetryOnTimeOut > 0)
                    {                        
                        log4net.LogManager.GetLogger(typeof(DashboardApiTask)).Info("Retrying " + AutoRetryOnTimeOut + " more times.");
                        AutoRetryOnTimeOut--;
                        IDashboardApiRequest pReq = _objRequest;
                        _objRequest = null;
                        // Retries through recursion, so the depth is bounded by
                        // AutoRetryOnTimeOut.
                        return sendRequest(pReq);
                    }
                }
            }
            return objResponse;
        }

        /// <summary>
        /// The sendRequestAsync allows you to send a dashboardapi request asynchronously.
        /// event is triggered when we receive the response.
        /// 
        /// subscribe to this event on a DashboardApiTask instance, like this:
        /// task.ResponseReceived += new ResponseReceivedEventHandler(ResponseReceived);
        /// </summary>
        /// <param name="pRequest">the Request you wish to send.</param>
        public void sendRequestAsync(IDashboardApiRequest pRequest)
        {
            // The listener is registered on this thread before the worker starts, so a reply that
            // arrives early is still recorded.
            IpcListener objListener = prepareRequest(pRequest);
            BackgroundWorker objBgw = new BackgroundWorker();
            objBgw.DoWork += new DoWorkEventHandler(bgwSender_DoWork);
            objBgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSender_RunWorkerCompleted);
            objBgw.RunWorkerAsync(objListener);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Sets up a new Request for delivery.
        /// </summary>
        /// <param name="pRequest">the request to send.</param>
        private IpcListener prepareRequest(IDashboardApiRequest pRequest)
        {
            /// only one request per api task alowed..

            if (_objRequest != null)
            {
                throw new Exception("Attempted to re-use the same ApiTask. This is not allowed for sending Api Requests!");
            }
            // basic null check..

            if (string.IsNullOrEmpty(_strRemoteReceiverName))
            {
                throw new Exception("The Remote Receiver was null or empty. DashboardApiTask probably hasn't been initialized.");
            }

            _objRequest = pRequest;

            // Add throws if this id is already waiting, so the same request cannot be in flight
            // twice at once.
            lock (_dicWaitingRequests)
            {
                _dicWaitingRequests.Add(_objRequest.RequestId, null);
            }

            // sending and listening.. 
            IpcListener objListener = new IpcListener();
            objListener.ipcData += new SendMessageUtilities.Interfaces.ipcDataEventHandler(IpcListener_ipcData);
            // The listener name is the request id, which lets the receiver address its reply to
            // this request.
            objListener.activate(_objRequest.RequestId.ToString());

            return objListener;
        }

        /// <summary>
        /// All done sending request.. response received or timed out.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">arguments..</param>
        private void bgwSender_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IDashboardApiResponse objResponse = null;

            // Runs when the worker finishes; exceptions thrown in send come back here as e.Error.
            if (e.Error == null)
            {
                objResponse = (IDashboardApiResponse)e.Result;
            }
            else
            {
                objResponse = new BaseDashboardApiResponse((int)ApiStatusCode.ApiError_Exception, "An error occurred while sending the request. " + Environment.NewLine + e.Error.Message, _objRequest.RequestId);
            }

            if (objResponse != null)
            {
                if (objResponse.Status == (int)ApiStatusCode.ApiError_TimedOut)
                {
                    log4net.LogManager.GetLogger(typeof(DashboardApiTask)).Error("Request Timed out....");
                    if (AutoRetryOnTimeOut > 0)
                    {
                        log4net.LogManager.GetLogger(typeof(DashboardApiTask)).Info("Retrying " + AutoRetryOnTimeOut + " more times.");
                        AutoRetryOnTimeOut--;
                        IDashboardApiRequest pReq = _objRequest;
                        _objRequest = null;
                        // A timeout that is retried raises no event now; the event fires when the
                        // retry finishes. When no retries are left, the timed-out reply is raised.
                        sendRequestAsync(pReq);
                        return;
                    }
                }
            }
            if (this.ResponseReceived != null)
            {
                ResponseReceived(this, objResponse);
            }
        }

        /// <summary>
        /// All work done in BackgroundWorker.DoWork threads.
        /// </summary>
        /// <param name="sender">the object sending the request..</param>
        /// <param name="e">arguments</param>
        private void bgwSender_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = send((IpcListener)e.Argument);
        }

        /// <summary>
        /// All send operations are done here.. 
        /// </summary>
        /// <param name="pListener">the listener we need for sending and responding..</param>
        /// <returns>a valid/constructed IDashboardApiResponse object.</returns>
        private IDashboardApiResponse send(IpcListener pListener)
        {
            IDashboardApiResponse objResponse;

            // When the receiver is missing, the error reply is stored straight away, so
            // getResponse returns it on its first poll.
            if (!RemoteReceiverAvailable)
            {
                objResponse = new BaseDashboardApiResponse((int)ApiStatusCode.ApiError_ServiceUnavailable, "The Remote receiver is not available ...", _objRequest.RequestId);
                handleResponse(objResponse);
            }
            else
            {
                /// send the Dashboard Client Software a request..
                _objIpcClient.sendTo(
                    _strRemoteReceiverName,
                    IpcMessages.Call,
                    new IpcData(22, _objRequest.toXml()));
            }

            IDashboardApiResponse objResponse2 = getResponse();
            // Unsubscribing stops later messages on this listener from reaching this task.
            pListener.ipcData -= new SendMessageUtilities.Interfaces.ipcDataEventHandler(IpcListener_ipcData); /// unsubscribe to this event..
            return objResponse2;
        }

        /// <summary>
        /// a response is being handled... 
        /// </summary>
        /// <param name="pResponse">the new response.</param>
        public static void handleResponse(IDashboardApiResponse pResponse)
        {
            // Replies with ids that are not waiting are ignored, so a late or unknown reply cannot
            // add an entry.
            lock (_dicWaitingRequests)
            {
                if (_dicWaitingRequests.ContainsKey(pResponse.RequestId))
                {
                    _dicWaitingRequests[pResponse.RequestId] = pResponse;
                }
            }
        }

        /// <summary>
        /// called by sendRequest(pRequest); waits for the response to arrive for a limited
        /// amount of time..
        /// </summary>
        /// <returns></returns>
        private IDashboardApiResponse getResponse()
        {
            IDashboardApiResponse objResponse = null;

            int intWaitingSoFar = 0;
            // Sleeps before the first check and counts only the sleep time, so the real wait can
            // run longer than TimeOut.
            while ((intWaitingSoFar < TimeOut) && (objResponse == null))
            {
                Thread.Sleep(10);
                lock (_dicWaitingRequests)
                {
                    objResponse = _dicWaitingRequests[_objRequest.RequestId];
                }
                intWaitingSoFar += 10;
            }

            if (objResponse == null)
            {
                /// request timed out.. 
                objResponse = new BaseDashboardApiResponse((int)ApiStatusCode.ApiError_TimedOut, "Request timed out ...", _objRequest.RequestId);
            }


            // The entry is always removed, whether a reply came or not, so a reply arriving after
            // this is dropped.
            lock (_dicWaitingRequests)
            {
                _dicWaitingRequests.Remove(_objRequest.RequestId);
            }
            return objResponse;
        }
        #endregion Private Methods
    }
}
