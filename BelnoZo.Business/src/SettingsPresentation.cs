using System;

namespace BelnoZo.Business
{
    /// <summary>
    /// Settings written from their callers in the presentation layer (068: sign-up wizard, getting-started download,
    /// address book help, pipe handlers switching the connector, Kerberos logon): stored in the Setting table like
    /// the others, with the defaults noted.
    /// </summary>
    public partial class Settings
    {
        public static bool EnablePersonalFileserver { get => bool.Parse(Stored("EnablePersonalFileserver", "True")); set => SettingFactory.updateByName("EnablePersonalFileserver", value.ToString()); }
        public static bool EnableMarketingQuestions { get => bool.Parse(Stored("EnableMarketingQuestions", "False")); set => SettingFactory.updateByName("EnableMarketingQuestions", value.ToString()); }
        public static bool EnableSignUpTheftguard { get => bool.Parse(Stored("EnableSignUpTheftguard", "False")); set => SettingFactory.updateByName("EnableSignUpTheftguard", value.ToString()); }
        public static string DownloadGettingStartedUrl { get => Stored("DownloadGettingStartedUrl", ""); set => SettingFactory.updateByName("DownloadGettingStartedUrl", value); }
        public static string GettingStartedPdfLocation { get => Stored("GettingStartedPdfLocation", ""); set => SettingFactory.updateByName("GettingStartedPdfLocation", value); }
        public static string GettingStartedChmFile { get => Stored("GettingStartedChmFile", ""); set => SettingFactory.updateByName("GettingStartedChmFile", value); }
        public static string ActiveDirectoryAddressBookHelpUrl { get => Stored("ActiveDirectoryAddressBookHelpUrl", ""); set => SettingFactory.updateByName("ActiveDirectoryAddressBookHelpUrl", value); }

        /// <summary>Where the getting-started guides are downloaded to: a folder in the config directory.</summary>
        public static string GettingStartedDir
        {
            get => Stored("GettingStartedDir", System.IO.Path.Combine(ConfigDir, "GettingStarted"));
            set => SettingFactory.updateByName("GettingStartedDir", value);
        }

        /// <summary>How the client tunnels its sync connection; the pipe handlers switch it when the server hands out
        /// an SSH key or an SSL tunnel certificate.</summary>
        public static Connector Connector
        {
            get => (Connector)Enum.Parse(typeof(Connector), Stored("Connector", Connector.HttpConnector.ToString()));
            set => SettingFactory.updateByName("Connector", value.ToString());
        }

        /// <summary>The key a Kerberos logon's certificates are protected with: made once per installation.</summary>
        public static Guid KerberosKey
        {
            get
            {
                string strKey = Stored("KerberosKey", "");
                if (string.IsNullOrEmpty(strKey))
                {
                    strKey = Guid.NewGuid().ToString();
                    SettingFactory.updateByName("KerberosKey", strKey);
                }
                return new Guid(strKey);
            }
        }
    }
}
