using System;
using System.Windows.Navigation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// SAML log-on (068 SamlBrowserController): the browser opens the API's SAML log-on address, which leads
    /// through the identity provider and back to the API; the XML page the API then answers with is the log-on
    /// response, handed on before the window closes. A password typed into the provider's form is handed on
    /// when its page is left, unless the controller already has one.
    /// </summary>
    public partial class SamlBrowser : BaseWindow, ISamlBrowser
    {
        private Uri _objHost;
        private bool _blnHaveAPassword;

        public SamlBrowser()
        {
            InitializeComponent();
        }

        public event genericEventHandler<string> samlResponseReceived;
        public event genericEventHandler<string> passwordIntercepted;

        public void WeHaveAPassword(bool weHave)
        {
            _blnHaveAPassword = weHave;
        }

        public void SetUri(Uri pHost)
        {
            _objHost = pHost;
            wbSaml.Navigate(pHost);
        }

        private void wbSaml_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (_blnHaveAPassword || wbSaml.Document == null)
                return;
            dynamic arrInputs = ((dynamic)wbSaml.Document).getElementsByTagName("input");
            for (int i = 0; i < arrInputs.length; i++)
            {
                dynamic objInput = arrInputs.item(i);
                string strValue = objInput.value;
                if (objInput.type == "password" && !string.IsNullOrEmpty(strValue))
                {
                    passwordIntercepted?.Invoke(strValue);
                    return;
                }
            }
        }

        private void wbSaml_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (e.Uri == null || e.Uri.GetLeftPart(UriPartial.Path) != _objHost.GetLeftPart(UriPartial.Path))
                return;
            string strResponse;
            try
            {
                strResponse = ((dynamic)wbSaml.Document).XMLDocument.xml;
            }
            catch (Exception)
            {
                // An HTML page of the API (on the way to the provider), not its XML answer.
                return;
            }
            samlResponseReceived?.Invoke(strResponse);
            Close();
        }
    }
}
