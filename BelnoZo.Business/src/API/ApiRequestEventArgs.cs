/*
 * Event data for an API request: the URL and a success flag, both set once by the constructor and
 * exposed only through read-only properties.
 */
using System;

namespace BelnoZo.Business.API
{
    public class ApiRequestEventArgs : EventArgs
    {
        private string _strUrl;
        public string Url
        {
            get
            {
                return _strUrl;
            }
        }

        private bool _blnSuccess;
        public bool Success
        {
            get
            {
                return _blnSuccess;
            }
        }

        public ApiRequestEventArgs(string pUrl, bool pSuccess)
        {
            _strUrl = pUrl;
            _blnSuccess = pSuccess;
        }
    }

}
