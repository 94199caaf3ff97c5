/*
 * Sent as the SyncType parameter: FullSync without paths, PathSync with them.
 */
namespace Dornevio.DashboardApi
{
    public enum SyncType
    {
        FullSync = 0,
        PathSync
    }
}
