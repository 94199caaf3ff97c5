using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DaldeNor;
using ErrorHandling;
using Logging;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Written from its callers (BaseApiTask, ServiceMonitorAdapter): one call of the controller or storage API.
    /// The arguments (Task, Token, ... and PHP-style arrays "Name[]") are POSTed form-encoded to the URL; the XML
    /// reply becomes a T (ApiMsgResponseFactory) that the handler gets together with the address that answered.
    /// A failed connection becomes a T carrying the error code and message, and every call raises
    /// OnApiRequestCompleted with its URL and whether the server answered.
    /// </summary>
    public class ApiRequest<T> where T : BaseApiResponse
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ApiRequest<T>));

        public static event APIRequestCompleted OnApiRequestCompleted;

        private readonly string _strUrl;
        private readonly IApiMsgHandler _objHandler;

        /// <summary>The cookies sent and kept (the account's web session); a new container when none is set.</summary>
        public CookieContainer CookieContainter { get; set; } = new CookieContainer();

        public ApiRequest(string pUrl, IApiMsgHandler pHandler)
        {
            _strUrl = pUrl;
            _objHandler = pHandler;
        }

        /// <summary>The form body: each argument as name=value, each array value as name[]=value.</summary>
        internal static string buildBody(Dictionary<string, string> pStrings, Dictionary<string, List<string>> pArrays)
        {
            var parts = new List<string>();
            if (pStrings != null)
                foreach (var kv in pStrings)
                    parts.Add(WebUtility.UrlEncode(kv.Key) + "=" + WebUtility.UrlEncode(kv.Value ?? ""));
            if (pArrays != null)
                foreach (var kv in pArrays)
                {
                    string name = kv.Key.EndsWith("[]") ? kv.Key : kv.Key + "[]";
                    foreach (string value in kv.Value)
                        parts.Add(WebUtility.UrlEncode(name) + "=" + WebUtility.UrlEncode(value ?? ""));
                }
            return string.Join("&", parts);
        }

        /// <summary>Sends the request, hands the reply to the handler and returns it.</summary>
        public T send(Dictionary<string, string> pStringArguments, Dictionary<string, List<string>> pArrayArguments)
        {
            T response;
            string responseUrl = _strUrl;
            bool answered = false;
            try
            {
                using (var client = new CookieAwareWebClient(CookieContainter ?? new CookieContainer()))
                {
                    client.Timeout = Settings.WebRequestTimeOut;
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    string xml = client.UploadString(_strUrl, "POST", buildBody(pStringArguments, pArrayArguments));
                    answered = true;
                    if (client.ResponseUri != null)
                        responseUrl = client.ResponseUri.ToString();
                    if (string.IsNullOrWhiteSpace(xml))
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_ServerError, "Empty reply to the API request sent to " + _strUrl);
                        response = (T)ApiMsgResponseFactory.CreateInstance(typeof(T), (int)LogCode.ERR_API_ServerError, "An unknown error has occurred while sending data to the server. Please try again later.");
                    }
                    else
                    {
                        response = (T)ApiMsgResponseFactory.CreateFromXml(typeof(T), xml);
                    }
                }
            }
            catch (Exception ex) when (ex is WebException || ex is System.Net.Sockets.SocketException)
            {
                if (ex.InnerException is System.Security.Authentication.AuthenticationException)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_ConnectionCertificate, String.Format("A Web/Socket Exception occurred while sending API Request to {0}.{1}The server certificate is not trusted by this computer.", _strUrl, Environment.NewLine), ex);
                    response = (T)ApiMsgResponseFactory.CreateInstance(typeof(T), (int)LogCode.ERR_API_ConnectionCertificate, "The server certificate is not trusted by this computer.");
                }
                else
                {
                    log.Error(String.Format("A Web/Socket Exception occurred while sending API Request to {0}.", _strUrl), ex);
                    response = (T)ApiMsgResponseFactory.CreateInstance(typeof(T), (int)LogCode.ERR_API_Connection, "The server is unreachable, or a server error has occurred. Please check your internet connection, and try again later.");
                }
            }
            OnApiRequestCompleted?.Invoke(this, new ApiRequestEventArgs(_strUrl, answered));
            try
            {
                _objHandler?.handle(response, responseUrl);
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.ERR_API_Handling, "Error occurred when handling the Api Response of " + _strUrl, ex);
            }
            return response;
        }

        /// <summary>As send, on a worker thread.</summary>
        public void sendAsync(Dictionary<string, string> pStringArguments, Dictionary<string, List<string>> pArrayArguments)
        {
            var strings = new Dictionary<string, string>(pStringArguments ?? new Dictionary<string, string>());
            var arrays = new Dictionary<string, List<string>>(pArrayArguments ?? new Dictionary<string, List<string>>());
            Task.Run(() => send(strings, arrays));
        }
    }

    /// <summary>Written from its callers (LogonApiTask, ApiRequest): makes the reply object of a task's type.</summary>
    public static class ApiMsgResponseFactory
    {
        /// <summary>The reply of type pType read from the server's XML (its constructor taking the XML).</summary>
        public static BaseApiResponse CreateFromXml(Type pType, string pXml)
        {
            return (BaseApiResponse)Activator.CreateInstance(pType, pXml);
        }

        /// <summary>A reply of type pType that carries only a status code and message (a local failure).</summary>
        public static BaseApiResponse CreateInstance(Type pType, int pCode, string pDescription)
        {
            var ctor = pType.GetConstructor(new[] { typeof(int), typeof(string) });
            if (ctor != null)
                return (BaseApiResponse)ctor.Invoke(new object[] { pCode, pDescription });
            // Reply types without the (code, message) constructor are read from an equivalent reply.
            return CreateFromXml(pType, "<Response><Status>" + pCode + "</Status><Message>" + System.Security.SecurityElement.Escape(pDescription) + "</Message></Response>");
        }
    }

    /// <summary>Written from its callers (BaseApiTask, BaseCtrllerLoggedOnApiTask, BaseStorageApiTask): reply
    /// statuses the tasks act on.</summary>
    public enum ResultCode
    {
        /// <summary>The token is unknown or expired (not logged in): log on again.</summary>
        InvalidToken = ApiStatusCode.ApiError_NotLoggedIn,
        /// <summary>This computer was reported stolen.</summary>
        StolenState = LogCode.ReportStolen
    }

    /// <summary>Written from its caller (BaseApiResponse): the status of a reply that could not be read.</summary>
    public enum Errors
    {
        GeneralServerError = ApiStatusCode.ApiError_Exception
    }
}
