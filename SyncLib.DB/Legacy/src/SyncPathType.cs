/*
 * Sync path kinds; zero is FailedPath, while ClientEventInfo defaults to LocalChange.
 */
namespace SyncLib.DB
{
    public enum SyncPathType
    {
        FailedPath = 0,
        LocalChange,
        RemoteChange,
    }
}
