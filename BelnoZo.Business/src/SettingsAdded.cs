using System;

namespace BelnoZo.Business
{
    /// <summary>
    /// Settings written from their callers (connection watcher, pipe, service monitor, account creation, 064's
    /// brand URL updates): stored in the Setting table like the others, with the defaults noted.
    /// </summary>
    public partial class Settings
    {
        static string Stored(string pName, string pDefault) => SettingFactory.getByName(pName, false, pDefault).Value;

        /// <summary>The controller API URL the service monitor watches; stored under ApiUrl (which ServerHostname
        /// falls back to), else the one built from ServerHostname.</summary>
        public static string ApiUrl
        {
            get => SettingFactory.getByName("ApiUrl")?.Value ?? ControllerApiUrl;
            set => SettingFactory.updateByName("ApiUrl", value);
        }

        /// <summary>How the pipe and the connection watcher authenticate to the server (Kerberos: the Windows
        /// logon's default credentials).</summary>
        public static AuthenticationType AuthenticationType
        {
            get => (AuthenticationType)Enum.Parse(typeof(AuthenticationType), Stored("AuthenticationType", AuthenticationType.Password.ToString()));
            set => SettingFactory.updateByName("AuthenticationType", value.ToString());
        }

        /// <summary>The page the connection watcher fetches to see the server: conn.php beside the pipe's script.</summary>
        public static string ConnectionWatcherUrl
        {
            get => Stored("ConnectionWatcherUrl", DefaultPipeUrl.Substring(0, DefaultPipeUrl.LastIndexOf('/') + 1) + "conn.php");
            set => SettingFactory.updateByName("ConnectionWatcherUrl", value);
        }

        /// <summary>Failed connections the legacy sync may report while the server answers before the watcher
        /// counts the connection as down.</summary>
        public static int MaxSSHNoConnectionCount
        {
            get => int.Parse(Stored("MaxSSHNoConnectionCount", "3"));
            set => SettingFactory.updateByName("MaxSSHNoConnectionCount", value.ToString());
        }

        // The campaign values are stored under the Tracking.* names 064's Migration copies.
        public static string GoogleAnalyticsCampaign { get => Stored("Tracking.Campaign", ""); set => SettingFactory.updateByName("Tracking.Campaign", value); }
        public static string GoogleAnalyticsSource { get => Stored("Tracking.Source", ""); set => SettingFactory.updateByName("Tracking.Source", value); }
        public static string GoogleAnalyticsTerm { get => Stored("Tracking.Term", ""); set => SettingFactory.updateByName("Tracking.Term", value); }
        public static string GoogleAnalyticsMedium { get => Stored("Tracking.Medium", ""); set => SettingFactory.updateByName("Tracking.Medium", value); }
        public static string GoogleAnalyticsContent { get => Stored("Tracking.Content", ""); set => SettingFactory.updateByName("Tracking.Content", value); }

        public static string ChangeAccountInfoUrl { get => Stored("ChangeAccountInfoUrl", MyDorneVioUrl); set => SettingFactory.updateByName("ChangeAccountInfoUrl", value); }
        public static string SecureLogSenderUrl { get => Stored("SecureLogSenderUrl", ""); set => SettingFactory.updateByName("SecureLogSenderUrl", value); }
        public static string InsecureLogSenderUrl { get => Stored("InsecureLogSenderUrl", ""); set => SettingFactory.updateByName("InsecureLogSenderUrl", value); }
        public static string InsecureLogUrl { get => Stored("InsecureLogUrl", SecureLogUrl.Replace("https://", "http://")); set => SettingFactory.updateByName("InsecureLogUrl", value); }
        public static string ProductURL { get => Stored("ProductURL", ""); set => SettingFactory.updateByName("ProductURL", value); }
        public static string PrivacyStatementUrl { get => Stored("PrivacyStatementUrl", ""); set => SettingFactory.updateByName("PrivacyStatementUrl", value); }
        public static string UnableToSyncWorkspaceFAQUrl { get => Stored("UnableToSyncWorkspaceFAQUrl", ""); set => SettingFactory.updateByName("UnableToSyncWorkspaceFAQUrl", value); }
        public static string ReferralUrl { get => Stored("ReferralUrl", ""); set => SettingFactory.updateByName("ReferralUrl", value); }
        public static bool EnableReferral { get => bool.Parse(Stored("EnableReferral", "False")); set => SettingFactory.updateByName("EnableReferral", value.ToString()); }
    }
}
