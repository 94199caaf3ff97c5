/*
 * Carries the host URI and an optional password for the SAML browser form. The one-argument
 * constructor leaves the password null.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class SamlBrowserFormInfo : FormInfo
    {
        private Uri _objHost;
        private string _password;

        public SamlBrowserFormInfo(Uri pHost) : base(DorneVioForm.SamlBrowser)
        {
            _objHost = pHost;
        }

        public SamlBrowserFormInfo(Uri pHost, string pPassword) : base(DorneVioForm.SamlBrowser)
        {
            _objHost = pHost;
            _password = pPassword;
        }
       
        public Uri Host
        {
            get { return _objHost; }
        }

        public string Password
        {
            get { return _password; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var info = pInfo as SamlBrowserFormInfo;

            if (info == null)
            {
                return false;
            }

            // Hosts are compared by their ToString text rather than by Uri.Equals, so URIs that
            // differ only in their fragment are unequal here, although Uri.Equals ignores
            // fragments. The password is not compared.
            return _objHost.ToString().Equals(info._objHost.ToString());
        }
    }
}
