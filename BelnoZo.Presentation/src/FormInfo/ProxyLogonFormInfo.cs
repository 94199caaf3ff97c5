/*
 * Carries the URL and web proxy for the proxy logon form.
 */
using System.Net;

namespace BelnoZo.Presentation.FormInfo
{
    public class ProxyLogonFormInfo : FormInfo
    {
        private string _strUrl = "";
        private WebProxy _objProxy;

        public ProxyLogonFormInfo(string pUrl, WebProxy pProxy) : base(DorneVioForm.ProxyLogon)
        {
            _strUrl = pUrl;
            _objProxy = pProxy;
        }

        public string Url
        {
            get { return _strUrl; }
        }

        public WebProxy Proxy
        {
            get { return _objProxy; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            ProxyLogonFormInfo info = pInfo as ProxyLogonFormInfo;

            if (info == null)
            {
                return false;
            }

            // Only the proxy addresses are compared, using Uri equality. The URL is ignored, so
            // two infos for different URLs through the same proxy count as equal. A null proxy, or
            // a null address on this side, throws.
            if (!_objProxy.Address.Equals(info.Proxy.Address))
            {
                return false;
            }

            return true;
        }
    }
}
