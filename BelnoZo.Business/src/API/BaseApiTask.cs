using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DaldeNor;
using Logging;
using ErrorHandling;
using System;
using Accounts;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Generic API Task. Inherit from BaseCtrllerApiTask or BaseStorageApiTask
    /// </summary>
    public abstract class BaseApiTask
    {
        /// <summary>
        /// Raised for every task whose response carries the stolen-state status, whatever the
        /// response type.
        /// </summary>
        public static event EventHandler ReportStolenHappend;
        protected static void OnReportStolenHappend(object sender)
        {
            ReportStolenHappend?.Invoke(sender, null);
        }

        /// <summary>
        /// Non-generic base class so the static event is shared by all task types, not held once
        /// per T.
        /// </summary>
        protected BaseApiTask() { }
    }

    /// <summary>
    /// Generic API Task. Inherit from BaseCtrllerApiTask or BaseStorageApiTask
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseApiTask<T> : BaseApiTask, IApiTask<T>, IApiMsgHandler where T : BaseApiResponse
    {
        /// <summary>
        /// Shared base for all API tasks. It keeps the request arguments and sends them with device
        /// details, then dispatches the response to runHandler and to listeners.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(BaseApiTask<T>));

        protected Account _objAccount = null;
        public delegate void ApiMsgHandledEventHandler(object sender, ApiMsgHandledEventArgs<T> e);
        public event ApiMsgHandledEventHandler OnApiMsgHandled;//Event to allow components to react when the message is handled.

        private Dictionary<string, List<string>> _dicArrayArguments;
        private Dictionary<string, string> _dicStringArguments;

        /// <summary>
        /// Gets the base url string for finding the end point to submit the Api Request to.
        /// </summary>
        protected abstract string ApiUrl { get; set; }

        /// <summary>
        /// Implements the functionality for handling the api response.
        /// </summary>
        /// <param name="pResponse"></param>
        public abstract void runHandler(T pResponse);

        /// <summary>
        /// The name/value pairs for all arguments that are passed as strings
        /// </summary>
        public virtual Dictionary<string, string> StringArguments
        {
            get { return _dicStringArguments; }
        }

        /// <summary>
        /// The name/value pairs for all arguments that are passed as an array of values
        /// </summary>
        public virtual Dictionary<string, List<string>> ArrayArguments
        {
            get { return _dicArrayArguments; }
        }

        public BaseApiTask()
        {
            _dicArrayArguments = new Dictionary<string, List<string>>();
            _dicStringArguments = new Dictionary<string, string>();
        }

        protected void setAccount(Account objAccount)
        {
            _objAccount = objAccount;
        }

        /// <summary>
        /// Used to submit to the API. Because it is synchonous, the return value is presented as part of the method result. May be overriden to reduce the number of arguments
        /// by making assumptions about which account is to be used. 
        /// </summary>
        /// <returns>The response to the API submit</returns>
        public virtual T send()
        {
            StringArguments["LocationType"] = "Desktop";
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["LocationName"] = Settings.ComputerDescription;
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();

            ApiRequest<T> objRequest = new ApiRequest<T>(ApiUrl, this);
            if (_objAccount != null)
            {
                // Sends the account cookies when an account is set. Anonymous tasks send none.
                objRequest.CookieContainter = _objAccount.WebCookieContainer;
            }
            return objRequest.send(StringArguments, ArrayArguments);
        }

        /// <summary>
        /// Used to submit to the API. Result is handled by the handle method when set. May be overriden to reduce the number of arguments
        /// by making assumptions about which account is to be used.  
        /// </summary>
        public virtual void sendAsync()
        {
            StringArguments["LocationType"] = "Desktop";
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["LocationName"] = Settings.ComputerDescription;
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();

            ApiRequest<T> objRequest = new ApiRequest<T>(ApiUrl, this);
            if (_objAccount != null)
            {
                objRequest.CookieContainter = _objAccount.WebCookieContainer;
            }
            objRequest.sendAsync(StringArguments, ArrayArguments);
        }

        /// <summary>
        /// A response that is not a T is reported but still checked for stolen state. runHandler is
        /// skipped, and listeners get a null response.
        /// </summary>
        public virtual void handle(BaseApiResponse pResponse, string pResponseUrl)
        {
            T tResponse = pResponse as T;

            if (tResponse == null)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.FailedToHandleApiResponse , string.Format("Failed to cast BaseApiMsgResponse to Type {0} in {1}", typeof(T).ToString(), GetType().ToString()));
            }


            
            if ((int)ResultCode.StolenState == pResponse.Status)
            {
                OnReportStolenHappend(this);
            }

            // Exceptions from runHandler are reported, not thrown, so OnApiMsgHandled still fires.
            try
            {
                if (tResponse != null )
                {
                    runHandler(tResponse);
                }

                try
                {
                    if (tResponse != null && tResponse.Success)
                    {
                        // After a successful response from a different https URL, that URL becomes
                        // the endpoint for later requests. Failures while storing it are ignored.
                        if (!String.IsNullOrEmpty(pResponseUrl) && !pResponseUrl.Equals(ApiUrl) && pResponseUrl.StartsWith("https://"))
                        {
                            ApiUrl = pResponseUrl;
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.FailedToHandleApiResponse, string.Format("An exception occurred when handling the response of the {0}", GetType().ToString()), e);
            }

            if (OnApiMsgHandled != null)
            {
                OnApiMsgHandled(this, new ApiMsgHandledEventArgs<T>(tResponse));
            }
            log.Debug("ApiMsgTask Completed!");
        }
    }
}
