/*
 * Kind of fileserver, parsed from its name text in replies.
 */
namespace Dornevio.DashboardApi
{
    public enum FileserverType
    {
        PersonalFileserver = 0,
        TeamFileserver
    }
}
