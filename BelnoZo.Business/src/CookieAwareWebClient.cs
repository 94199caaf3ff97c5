using System;
using System.Net;

namespace BelnoZo.Business
{
    /// <summary>
    /// A WebClient that records and reports cookies for each request.
    /// </summary>
    public class CookieAwareWebClient : WebClient
    {
        /// <summary>
        /// Access to the CookieContainer property.
        /// </summary>
        public CookieContainer CookieContainer
        {
            get;
            private set;
        }

        /// <summary>
        /// Access to the ResponseUri property.
        /// </summary>
        public Uri ResponseUri
        {
            get;
            set;
        }

        #region Properties
        /// <summary>
        /// Access to the UserAgent.
        /// </summary>
        public string UserAgent
        {
            get { return _strUserAgent; }
            set { _strUserAgent = value; }
        }
        /// <summary>
        /// These defaults are applied to every request in GetWebRequest. The timeout is in
        /// milliseconds, so 30 * 1000 is 30 seconds.
        /// </summary>
        private string _strUserAgent = ".NET browser";

        /// <summary>
        /// Access to the Timeout.
        /// </summary>
        public int Timeout
        {
            get { return _intTimeOut; }
            set { _intTimeOut = value; }
        }
        private int _intTimeOut = 30 * 1000; //milliseconds

        /// <summary>
        /// Access to the KeepAlive.
        /// </summary>
        public bool KeepAlive
        {
            get { return _blnKeepAlive; }
            set { _blnKeepAlive = value; }
        }
        private bool _blnKeepAlive = true;

        /// <summary>
        /// Access to the Pipelined.
        /// </summary>
        public bool Pipelined
        {
            get { return _blnPipeLined; }
            set { _blnPipeLined = value; }
        }
        private bool _blnPipeLined = true;

        /// <summary>
        /// Access toe the AllowAutoRedirect.
        /// </summary>
        public bool AllowAutoRedirect
        {
            get { return _blnAllowAutoRedirect; }
            set { _blnAllowAutoRedirect = value; }
        }
        private bool _blnAllowAutoRedirect = true;
        #endregion //Properties

        /// <summary>
        /// Constructor of CookieAwareWebClient.
        /// </summary>
        /// <param name="_cookieContainer"></param>
        public CookieAwareWebClient(CookieContainer _cookieContainer)
        {
            // The container passed in is used as it is, so clients built with the same container
            // send and receive the same cookies.
            CookieContainer = _cookieContainer;
        }

        /// <summary>
        /// Constructor of CookieAwareWebClient.
        /// </summary>
        public CookieAwareWebClient()
        {
            CookieContainer = new CookieContainer();
        }

        /// <summary>
        /// Method to get the web response.
        /// </summary>
        /// <param name="request">A WebRequest used to get the response.</param>
        /// <returns></returns>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            // After automatic redirects, the response's ResponseUri is the final address, which
            // can differ from the one requested.
            WebResponse response = base.GetWebResponse(request);
            
            ResponseUri = response.ResponseUri;
            
            return response;
        }
        
        /// <summary>
        /// Method called to get the web request.
        /// </summary>
        /// <param name="address">The called address.</param>
        /// <returns></returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast only succeeds for HTTP and HTTPS addresses. Any other scheme throws an
            // InvalidCastException here.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            // Setting the container on each request is what carries cookies from one call to the
            // next.
            request.CookieContainer = CookieContainer;
            request.UserAgent = UserAgent;
            request.Timeout = Timeout;
            request.KeepAlive = KeepAlive;
            request.Pipelined = Pipelined;
            request.AllowAutoRedirect = AllowAutoRedirect;
            return request;            
        }
    }

}
