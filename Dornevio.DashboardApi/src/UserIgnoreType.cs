/*
 * Kind of user ignore, sent by name in ignore requests.
 */
namespace Dornevio.DashboardApi
{
    public enum UserIgnoreType
    {
        QuickIgnore = 0,
        PermanentIgnore,
        SyncHelperIgnore,
        TempIgnore
    }
}
