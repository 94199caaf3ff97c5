/*
 * Answers whether a sync may run, as a flag plus a string.
 */
namespace SyncLib.Client.Syncing
{
    public interface ISyncAuthentication
    {
        (bool, string) IsSyncAllowd();
    }
}
