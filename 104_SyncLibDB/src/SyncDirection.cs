namespace SyncLib.DB
{
    /// <summary>
    /// TwoWay is the default value.
    /// </summary>
    public enum SyncDirection
    {
        TwoWay,
        ServerToClient,
        ClientToServer
    }
}
