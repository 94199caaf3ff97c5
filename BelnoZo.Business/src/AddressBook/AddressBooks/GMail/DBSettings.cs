/*
 * Holds the account credentials and an optional web proxy for the GMail Database. The proxy
 * defaults to null and is given to the request factory as is. Url returns a fixed feed address and
 * has no setter.
 */
using System.Net;

namespace BelnoZo.Business.AddressBook.AddressBooks.GMail
{
    public class DBSettings : AddressBookSettings
    {
        #region Declarations
        private string _strUsername = "";
        private string _strPassword = "";
        private WebProxy _cpProxy = null;
        private readonly string _strProxyUrl = "http://www.google.com/m8/feeds/";
        #endregion

        #region Properties
        public string Username { get { return _strUsername; } set { _strUsername = value; } }
        public string Password { get { return _strPassword; } set { _strPassword = value; } }
        public WebProxy Proxy { get { return _cpProxy; } set { _cpProxy = value; } }
        public string Url { get { return _strProxyUrl; } }
        #endregion
    }
}
