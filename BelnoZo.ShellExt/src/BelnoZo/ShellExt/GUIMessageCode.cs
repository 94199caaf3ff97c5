/*
 * Keys for localized menu text: Localizer turns a member's name into its resource key, so renaming
 * a member changes which string is loaded. Each menu item pairs with a HelpString entry.
 */
namespace BelnoZo.ShellExt
{
    public enum GUIMessageCode
    {
        #region MenuItems

        AddFileserver,
        AddFileserverHelpString,
        Connect,
        ConnectHelpString,
        CreateWidget,
        CreateWidgetHelpString,
        Disconnect,
        DisconnectHelpString,
        Invite,
        InviteHelpString,
        DorneVioTools,
        DorneVioToolsHelpString,
        OpenDashboard,
        OpenDashboardHelpString,
        SendPrideRia,
        SendPrideRiaHelpString,
        SendFolderLink,
        SendFolderLinkHelpString,
        SendWidget,
        SendWidgetHelpString,
        SyncNow,
        SyncNowHelpString,
        Upgrade,
        UpgradeHelpString
        #endregion
    }
}
