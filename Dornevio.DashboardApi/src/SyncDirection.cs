/*
 * Direction for one sync path, written into the XML by name.
 */
namespace Dornevio.DashboardApi
{
    public enum SyncDirection
    {
        TwoWay = 0,
        ServerToClient,
        ClientToServer
    }
}
