namespace Utilities
{
    /// <summary>
    /// Written from its caller (065 SendMessageHandler): the codes of the WM_COPYDATA messages the shell and tray
    /// helpers send the application. The numbers the helpers send (098 SendMessageValues) are kept; the codes only
    /// the client side names take the numbers those leave free.
    /// </summary>
    public static class IpcCodes
    {
        public const int WMACTIVATE = 0x00, WMQUIT = 0x01, WMCONNECTWORKSPACE = 0x02, WMDISCONNECTWORKSPACE = 0x03,
            WMSYNCWORKSPACE = 0x04, WMGET = 0x05, WMINVITEUSER = 0x06, WMSENDPRIDERIA = 0x07, WMSENDFOLDERLINK = 0x08,
            WMCREATEWIDGET = 0x09, WMUPGRADEFILESERVER = 0x0A, WMADDFILESERVER = 0x0B, WMREADY = 0x0C, WMREAD = 0x0D,
            WMISFOLDER = 0x0E, WMISDRIVE = 0x0F, WMWRITE = 0x10, WMONDRIVE = 0x11, WMINVITEALLOWED = 0x12,
            WMALLOWUPGRADE = 0x13, WMGETFILESERVERTYPE = 0x14, WMHASWRITEACCESS = 0x15, WMPREPARE = 0x16,
            WMFOLDERLINKALLOWED = 0x17, WMWIDGETALLOWED = 0x18, WMINSTALL = 0x19, WMIIDPING = 0x1A,
            WMSHAREWITHCLIENT = 0x1B, WMENABLESHAREWITHCLIENTS = 0x1C;
    }
}
