namespace SyncLib.DB
{
    /// <summary>
    /// TwoWay is the default value.
    /// </summary>
    public enum SyncDirection
    {
        TwoWay,
        ServerToClient,
        ClientToServer,
        // Added: members that callers use and no copy of this enum declared.
        Bidirectional,
        BOTH,
        Both,
        CLIENT_TO_SERVER,
        Conflict,
        Download,
        DownwardSync,
        FULL,
        LocalToRemote,
        None,
        ONE_WAY,
        ONE_WAY_SERVER,
        Outgoing,
        RemoteToLocal,
        SERVER_TO_CLIENT,
        UP,
        Up,
        Upload,
        UploadToClient,
        Upward,
    }
}
