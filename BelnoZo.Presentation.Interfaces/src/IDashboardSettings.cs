/*
 * Settings view contract: read-write properties hold sync, import and bandwidth options, the
 * language goes through a get/set pair, and three parameterless clicks report close, proxy and
 * poll actions.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IDashboardSettings : IForm
    {
        event ClickEventHandler closeClicked;
        event ClickEventHandler proxySettingsClicked;
        event ClickEventHandler checkPollMessagesNowClicked;

        GUILanguage GetLanguage();
        void SetLanguage(GUILanguage pValue);
        bool AutoSolveConflict { get; set; }
        bool AllowImportAsWebDrive { get; set; }
        bool EnableBandwidthControl { get; set; }
        bool EnableBandwidthUpload { get; set; }
        bool EnableBandwidthDownload { get; set; }
        /// <summary>
        /// Rates are longs in bytes per second; for example 1 MiB/s is 1,048,576.
        /// </summary>
        long BandwidthUploadSpeedInBytesPerSecond { get; set; }
        long BandwidthDownloadSpeedInBytesPerSecond { get; set; }
        bool AllowFolderSync { get; set; }
        bool MountForAllUsers { get; set; }
        /// <summary>
        /// Takes the struct by value, so the view receives a copy of the five flags.
        /// </summary>
        void SetFixedSettings(DashboardFixedSettings settings);
    }
}
