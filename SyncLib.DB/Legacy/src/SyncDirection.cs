/*
 * Sync directions; TwoWay is zero, so the default is two-way.
 */
namespace SyncLib.DB
{
    public enum SyncDirection
    {
        TwoWay = 0,
        ServerToClient,
        ClientToServer,
    }
}
