/*
 * Enumerates sync error kinds, from naming, path and permission problems to conflicts, viruses and
 * changes made during a sync.
 */
namespace BelnoZo.Business
{
    public enum SyncErrorff
    {
        CaseSensitivity,
        Conflict,
        InvalidCharacters,
        LocalPermissionDenied,
        RemotePermissionDenied,
        PathTooLong,
        Unknown,
        Virus,
        ChangesMadeWhileSyncing
    }
}
