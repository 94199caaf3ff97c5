/// <summary>
/// Command codes that Communicator sends as the integer part of IpcData and logs by name. Replies
/// come back as text; getFileserverType replies are parsed into WorkspaceType member names.
/// </summary>
public enum SendMessageValues
{
    Activate = 0x00,
    Quit = 0x01,
    ConnectWorkspace = 0x02,
    DisconnectWorkspace = 0x03,
    SyncWorkspace = 0x04,
    InviteUser = 0x06,
    SendPrideRia = 0x07,
    SendFolderLink = 0x08,
    CreateWidget = 0x09,
    UpgradeFileServer = 0x0A,
    AddFileServer = 0x0B,
    IsFolder = 0x0E,
    IsDrive = 0x0F,
    OnDrive = 0x11,
    InviteAllowed = 0x12,
    AllowUpgrade = 0x13,
    getFileserverType = 0x14,
    HasWriteAccess = 0x15,
    FolderLinkAllowed = 0x17,
    WidgetAllowed = 0x18
}

public enum WorkspaceType
{
    None = 0x00,
    PersonalFileserver = 0x01,
    TeamFileserver = 0x02
}
