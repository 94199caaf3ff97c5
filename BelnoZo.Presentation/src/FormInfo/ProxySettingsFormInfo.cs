/*
 * Holds the proxy settings form's choices, server address, port and credentials as settable
 * strings and one flag.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class ProxySettingsFormInfo : FormInfo
    {
        public ProxySettingsFormInfo() : base(DorneVioForm.ProxySettings)
        {
        }

        public string SelectedProxySetting { get; set; }

        public string SelectedProxyType { get; set; }

        public string ProxyServerAddress { get; set; }

        public string ProxyServerPort { get; set; }

        public bool CredentialsRequired { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        /// <summary>
        /// None of the settings are compared, so any two ProxySettingsFormInfo instances are equal
        /// whatever values they hold.
        /// </summary>
        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as ProxySettingsFormInfo) == null)
                return false;
            return true;
        }
    }
}
