/*
 * Checks a remote URL in the background for a newer client version and reports the result through
 * the static completed event. checkForUpdates builds the request arguments and starts a worker.
 * getRemoteVersion downloads and parses the response on that worker, and parseResponse then
 * compares the available version with Settings.ClientVersion. Handlers should subscribe to
 * completed before the check starts.
 */
using System;
using System.IO;
using System.Net;
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using Threading;
using LogCode = ErrorHandling.LogCode;
using Utilities;

namespace BelnoZo.Presentation
{
    public static class UpdaterTask
    {
        /// <summary>
        /// The proxy is resolved in the constructor, so it is looked up on the calling thread
        /// before the worker runs.
        /// </summary>
        private class WebRequestArgs
        {
            private readonly WebProxy _objProxy;
            private readonly string _strUrl = string.Empty;

            public WebRequestArgs(string pUrl)
            {
                _strUrl = pUrl;
                _objProxy = ProxyManager.getProxy(pUrl, true, Settings.ProxyAutodetection);
            }

            public string Url { get { return _strUrl; } }
            public WebProxy Proxy { get { return _objProxy; } }
        }

        /// <summary>
        /// pDeadline is null when the response carries no deadline or no response was read.
        /// </summary>
        public delegate void UpdateCompleted(bool pUpdatesAvailable, Version pForceVersion, Version pAvailableVersion, int? pDeadline);

        public static event UpdateCompleted completed;

        public static void checkForUpdates()
        {
            var objWebRequestWorker = new WebRequestWorker<WebRequestArgs, ClientVersionResponse>();
            // The completion callback is registered before RunAsync starts the work.
            objWebRequestWorker.executeOnComplete(parseResponse);
            objWebRequestWorker.RunAsync(getRemoteVersion, new WebRequestArgs(Settings.RemoteVersionUrl));
        }

        public static void onUpdateCompleted(bool pUpdatesAvailable, Version pForceVersion, Version pAvailableVersion, int? pDeadline)
        {
            // With no subscribers the notification is skipped instead of throwing.
            completed?.Invoke(pUpdatesAvailable, pForceVersion, pAvailableVersion, pDeadline);
        }

        private static ClientVersionResponse getRemoteVersion(WebRequestArgs pArgs)
        {
            try
            {
                var objWebRequest = (HttpWebRequest)WebRequest.Create(pArgs.Url);
                objWebRequest.Proxy = pArgs.Proxy;
                objWebRequest.KeepAlive = false;
                // The timeout is given in milliseconds, so this is 10 seconds.
                objWebRequest.Timeout = 10000;
                objWebRequest.ServicePoint.Expect100Continue = false;

                using (var objWebResponse = (HttpWebResponse)objWebRequest.GetResponse())
                using (var objStream = objWebResponse.GetResponseStream())
                using (var objStreamReader = new StreamReader(objStream))
                {
                    return ClientVersionResponse.Parse(objStreamReader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.UpdaterTask, "Failed to read the update response from the url", ex);
                // Errors are reported here and turned into a null result, so parseResponse sees a
                // null response with no exception.
                return null;
            }
        }

        private static void parseResponse(ClientVersionResponse response, Exception pEx)
        {
            if (pEx == null)
            {
                // A null response yields Version() as 0.0, and since 0.0 is not greater than any
                // client version, no update is reported.
                var objAvailableVersion = response?.AvailableVersion ?? new Version();
                var objForceVersion = response?.ForceVersion ?? new Version();
                var oDeadline = response?.DeadlineInDays;

                Console.WriteLine("The latest version available on " + Settings.RemoteVersionUrl + " is: " + objAvailableVersion);
                onUpdateCompleted((objAvailableVersion > Settings.ClientVersion), objForceVersion, objAvailableVersion, oDeadline);
            }
            else
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.UpdaterTask, "Failed to execute the webrequest for getting the update response", pEx);
                // On a worker exception it reports no update and passes the client version as both
                // the forced and the available version.
                onUpdateCompleted(false, Settings.ClientVersion, Settings.ClientVersion, response?.DeadlineInDays);
            }
        }
    }
}
