using System;
using System.IO;
using System.Net;
using System.Text;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using System.Threading;
using Utilities;
using Utilities.Threading;
using Utilities.ErrorReporting;
using log4net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace BelnoZo.Business.Pipe
{
    /// <summary>
    /// Sends messages and polls to one server as multipart form posts. Work runs on a worker, and
    /// the result goes to the handler that was passed in.
    /// </summary>
    public class Pipe
    {
        #region Constants
        /// <summary>
        /// Holds a separator string. Nothing shown in this class uses it.
        /// </summary>
        private const String SPLIT_STRING = "+++";
        #endregion

        private static readonly ILog log = LogManager.GetLogger(typeof(Pipe));

        /// <summary>
        /// Delegate for OnPipePostFailed
        /// </summary>
        public delegate void PipePostFailed(object sender);

        /// <summary>
        /// Event that triggers if the post failed.
        /// </summary>
        public static event PipePostFailed OnPipePostFailed;

        /// <summary>
        /// Delegate for OnPipePostSuccess
        /// </summary>
        public delegate void PipePostSuccess(object sender);

        /// <summary>
        /// Event that triggers if the post succeeded.
        /// </summary>
        public static event PipePostSuccess OnPipePostSuccess;

        /// <summary>
        /// Multipart boundary, shared by the request body and the Content-Type header. Both must
        /// use the same value, or the server cannot split the body.
        /// </summary>
        static string m_strBoundary = "---------------------------3dd080c71d99";
        private string _strUrl;
        private WebProxy _objProxy;
        private IPipeMsgHandler _objPipeHandler;
        private IPollMsgHandler _objPollHandler;
        private readonly object _objHandlerLock = new object();

        /// <summary>
        /// Pipe to a specific server
        /// </summary>
        /// <param name="pURL">Server URL</param>
        public Pipe(string pURL)
        {
            _strUrl = pURL;

            // The proxy is resolved once per URL at construction. Changing URL later keeps this
            // proxy.
            _objProxy = ProxyManager.getProxy(pURL, true, Settings.ProxyAutodetection);
        }

        /// <summary>
        /// The URL of the pipe
        /// </summary>
        public string URL
        {
            get { return _strUrl; }
            set { _strUrl = value; }
        }

        /// <summary>
        /// The full URL to the PollService.
        /// </summary>
        private string PollURL { get { return string.Format("{0}PollForMessages", _strUrl); } }

        /// <summary>
        /// The full url to the SendService.
        /// </summary>
        private string SendURL { get { return string.Format("{0}ReceiveMessage", _strUrl); } }

        /// <summary>
        /// Sends the pipeMsg
        /// </summary>
        /// <param name="pPipeMsg">PipeMsg to send.</param>
        /// <param name="pHandler">PipeHandler</param>
        public void SendAsync(BasePipeMsg pPipeMsg, IPipeMsgHandler pHandler)
        {
            // Each send keeps its own handler, which is set just before its completion runs.
            WebRequestWorker<BasePipeMsg, String> worker = new WebRequestWorker<BasePipeMsg, String>();
            worker.executeOnComplete(new WebRequestWorker<BasePipeMsg, string>.CompleteDelegate(delegate(string pResponseXml, Exception pEx)
            {
                lock (_objHandlerLock) { _objPipeHandler = pHandler; SendComplete(pResponseXml, pEx); }
            }));
            worker.RunAsync(new WebRequestWorker<BasePipeMsg, string>.DoWorkDelegate(Send), pPipeMsg);
        }

        /// <summary>
        /// Called when the thread for Sendasync has completed. It either detects error, and rethrows it in the Send thread which called
        /// SendAsync or It creates the response message and calls the handler provided to the sendAsync.
        /// </summary>
        /// <param name="pResponseXml">The return string from the call in Send.</param>
        /// <param name="pEx">Null if no errors were detected, else the error which happened in the thread..</param>
        private void SendComplete(String pResponseXml, Exception pEx)
        {
            // Error encountered
            if (pEx != null || String.IsNullOrEmpty(pResponseXml))
            {
                BasePipeMsgResponse objBasePipeMsgResponse;
                // Both Webexception and SocketException is catched, since both can occur.
                if (pEx != null && (pEx is WebException || pEx is SocketException))
                {
                    // Notify errorreporter that webexeption occurred.
                    ErrorReporter.report(LogCode.ConnectionError, string.Format("A Web/Socket Exception occurred while sending PipeMsg.{0}An error occurred on the server, or it was unreachable.", Environment.NewLine), pEx);
                    // Create a failure message for the response. To show the user.
                    objBasePipeMsgResponse = PipeMsgResponseFactory.CreateInstance("Default", (int)LogCode.ConnectionError,
                                                                      "The server is unreachable, or a server error has occurred. Please check your internet connection, and try again later.");
                }
                else
                {
                    // Log the error
                    ErrorReporter.report(LogCode.PipeError, "Error occurred while sending PipeMsg. Response XML: " + pResponseXml, pEx);

                    // Create a generic response message for the user.
                    objBasePipeMsgResponse = PipeMsgResponseFactory.CreateInstance("Default", (int)LogCode.PipeError,
                                                                      "An unknown error has occurred while sending data to the server. Please try again later.");
                }

                // Subscribers are told about the failure before the handler runs. A handler that
                // throws cannot stop that notification.
                if (OnPipePostFailed != null)
                {
                    OnPipePostFailed(this);
                }
                // An exception thrown by the handler is reported and swallowed, so it never
                // reaches the worker's completion path.
                try
                {
                    // Notify consumer that the download has failed
                    _objPipeHandler.Handle(objBasePipeMsgResponse);
                }
                catch (Exception exp)
                {
                    ErrorReporter.report(LogCode.PipeError, "Error occurred when polling. XML: " + pResponseXml, exp);
                }
            }
            else
            {
                // No Errors
                // Create the pipemessage from the return string
                BasePipeMsgResponse objBasePipeMsgResponse = PipeMsgResponseFactory.CreateFromXml(pResponseXml);
                // A body that is no response message (the factory reports why and returns null) is
                // a failed post: the handler gets the generic error and the failure is raised.
                if (objBasePipeMsgResponse == null)
                {
                    SendComplete(pResponseXml, new FormatException("The response is no PipeMsgResponse."));
                    return;
                }

                try
                {
                    // Execute response pipemessage
                    _objPipeHandler.Handle(objBasePipeMsgResponse);
                }
                catch (Exception exc)
                {
                    ErrorReporter.report(LogCode.PipeError, "Error occurred when handling Pipe Msg. XML: " + pResponseXml, exc);
                }

                // This fires even when handling failed, because the post itself reached the
                // server with a readable answer.
                if (OnPipePostSuccess != null)
                {
                    OnPipePostSuccess(this);
                }

            }

        }

        /// <summary>
        /// Thread which sends the pipemessage.
        /// </summary>
        /// <param name="pPipeMsg">PipeMessge to send.</param>
        /// <exception cref="">Will rethrow any errors which can happen while sending the PipeMsg</exception>
        /// <returns>The return xml.</returns>
        private string Send(BasePipeMsg pPipeMsg)
        {
            string strPostData;

            // The body is one form field "b" with the message XML as a file part. The closing
            // boundary carries the trailing "--" that ends the multipart body.
            strPostData = "--" + m_strBoundary + Environment.NewLine;
            strPostData += "Content-Disposition: form-data; name=\"b\"; filename=\"pipemsg.xml\"" + Environment.NewLine;
            strPostData += "Content-Transfer-Encoding: binary" + Environment.NewLine;
            strPostData += "Content-Type: text/plain; charset=utf-8" + Environment.NewLine;
            strPostData += Environment.NewLine;
            // The message XML plus a line break sits between the part headers and the closing
            // boundary. A blank line must come before it.
            strPostData += pPipeMsg.ToString() + Environment.NewLine;
            strPostData += "--" + m_strBoundary + "--";

            return HttpPost(strPostData, SendURL);
        }

        /// <summary>
        /// Polls on the server using a pollMessage.
        /// </summary>
        /// <param name="pPollMsg">PollMessage to use.</param>
        /// <param name="pHandler">Handler for the response</param>
        public void PollAsync(PollMsg pPollMsg, IPollMsgHandler pHandler)
        {
            // As with sends, each poll keeps its own handler until its completion runs.
            WebRequestWorker<PollMsg, String> worker = new WebRequestWorker<PollMsg, String>();
            worker.executeOnComplete(new WebRequestWorker<PollMsg, string>.CompleteDelegate(delegate(string pReturnXml, Exception pEx)
            {
                lock (_objHandlerLock) { _objPollHandler = pHandler; PollComplete(pReturnXml, pEx); }
            }));
            worker.RunAsync(new WebRequestWorker<PollMsg, string>.DoWorkDelegate(Poll), pPollMsg);
        }

        /// <summary>
        /// Called when the thread for Pollasync has completed. It either detects error, and rethrows it in the Poll thread which called
        /// PollAsync or It creates the response message and calls the handler provided to the pollAsync.
        /// </summary>
        /// <param name="pReturnXml">The return string from the call in Poll.</param>
        /// <param name="pEx">Null if no errors were detected, else the error which happened in the thread..</param>
        private void PollComplete(String pReturnXml, Exception pEx)
        {
            // Error encountered
            if (pEx != null)
            {
                // Notify consumer that the download has failed
                if (pEx is WebException || pEx is SocketException)
                {
                    ErrorReporter.report(LogCode.ConnectionError, "A Web/Socket Exception occurred while Polling. An error occurred on the server, or it was unreachable.", pEx);
                }
                else
                {
                    ErrorReporter.report(LogCode.PipeError, "Error occurred when polling.", pEx);
                }

                if (OnPipePostFailed != null)
                {
                    OnPipePostFailed(this);
                }
            }
            else
            {
                // No Errors
                PollMsgResponse objPollMsgResponse;
                try
                {
                    // Create the response from the return xml.
                    objPollMsgResponse = new PollMsgResponse(pReturnXml);
                }
                catch (Exception exc)
                {
                    // A body that is no poll response is a failed poll, as in SendComplete.
                    PollComplete(pReturnXml, exc);
                    return;
                }
                try
                {
                    // Execute response pollmessage
                    _objPollHandler.Handle(objPollMsgResponse);
                }
                catch (Exception exc)
                {
                    ErrorReporter.report(LogCode.PipeError, "Error occurred when polling. XML: " + pReturnXml, exc);
                }

                if (OnPipePostSuccess != null)
                {
                    OnPipePostSuccess(this);
                }
            }
        }

        /// <summary>
        /// Thread which sends the pollmessage.
        /// </summary>
        /// <param name="pPollMsg">PollMessge to send.</param>
        /// <exception cref="">Will rethrow any errors which can happen while sending the PollMessage</exception>
        /// <returns>The return xml.</returns>
        private string Poll(PollMsg pPollMsg)
        {
            string strPostData;

            // Same layout as Send, only the file name and the target URL differ.
            strPostData = "--" + m_strBoundary + Environment.NewLine;
            strPostData += "Content-Disposition: form-data; name=\"b\"; filename=\"poll.xml\"" + Environment.NewLine;
            strPostData += "Content-Transfer-Encoding: binary" + Environment.NewLine;
            strPostData += "Content-Type: text/plain; charset=utf-8" + Environment.NewLine;
            strPostData += Environment.NewLine;
            strPostData += pPollMsg.ToString() + Environment.NewLine;
            strPostData += "--" + m_strBoundary + "--";

            return HttpPost(strPostData, PollURL);
        }

        /// <summary>
        /// Helper funciton to post any string, and get the response string.
        /// </summary>
        /// <param name="pContent">String to send.</param>
        /// <param name="pUrl">URL to send string to.</param>
        /// <exception cref="WebException">Thrown in case of any error while connecting to web.</exception>
        /// <returns>The response converted from byte[] to string.</returns>
        private string HttpPost(string pContent, string pUrl)
        {
            // convert to byte array
            byte[] bytes = Encoding.UTF8.GetBytes(pContent);
            // Ticks are 100 ns units, so dividing by 10,000,000 gives whole seconds. For example,
            // 25,000,000 ticks logs as 2 seconds.
            long intStart = DateTime.Now.Ticks;
            // Any exception from the post propagates to the worker, so only successful posts are
            // timed and logged.
            string strRes = HttpPost(bytes, pUrl);
            log.Debug(string.Format("Successfull Pipe Post: Time elapsed: {0} seconds", ((DateTime.Now.Ticks - intStart) / 10000000)));

            return strRes;
        }

        /// <summary>
        /// Helper function to post using a byte[] as encoded string.
        /// </summary>
        /// <param name="pBytes">Bytes to parse as UTF-8</param>
        /// <param name="pUrl">URL to send string to.</param>
        /// <exception cref="WebException">Thrown in case of any error while connecting to web.</exception>
        /// <returns>The response converted from byte[] to string.</returns>
        private string HttpPost(byte[] pBytes, string pUrl)
        {
            // Create the webrequest
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(pUrl);

            // Work behind proxy servers
            if (_objProxy != null)
            {
                httpWebRequest.Proxy = _objProxy;
            }
            // A fixed user agent string is sent with every request.
            httpWebRequest.UserAgent = ".NET browser";

            // Setup the connection, and set the boundary for MIME formatting
            httpWebRequest.Method = "POST";
            // The boundary here has to match the one written into the body by Send and Poll.
            httpWebRequest.ContentType = "multipart/form-data; boundary=" + m_strBoundary;
            // The timeout comes from Settings and covers both getting the request stream and
            // getting the response.
            httpWebRequest.Timeout = Settings.WebRequestTimeOut;
            httpWebRequest.KeepAlive = true;
            httpWebRequest.Pipelined = true;
            // Without this, .NET sends an Expect: 100-continue header and waits for the server
            // before posting the body.
            httpWebRequest.ServicePoint.Expect100Continue = false;

            // Windows credentials are attached only for Kerberos. Otherwise the request carries no
            // HTTP credentials, and authentication is inside the message XML.
            if (Settings.AuthenticationType == AuthenticationType.Kerberos)
            {
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            }

            // Open the stream and write the data
            Stream stream = null;
            // The request stream is closed on both paths before the exception goes back to the
            // caller.
            try
            {
                stream = httpWebRequest.GetRequestStream();
                stream.Write(pBytes, 0, pBytes.Length);
                stream.Close();
                stream.Dispose();
            }
            catch (Exception exc)
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                throw exc;
            }

            // The response from the server
            HttpWebResponse objHttpWebResponse = null;

            // The response is always read as UTF-8, whatever charset the server declares.
            try
            {
                // Open the response objHttpWebResponse
                objHttpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();

                // Read to the end of the stream
                string strResponse = new StreamReader(objHttpWebResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();

                // Close the response
                objHttpWebResponse.Close();
                // Return it
                return strResponse;
            }
            catch (Exception exc)
            {
                // The response is released before the exception is rethrown. The caller's
                // completion delegate receives that exception.
                if (objHttpWebResponse != null)
                {
                    objHttpWebResponse.Close(); 
                }
                throw exc;
            }
        }

    }
}
