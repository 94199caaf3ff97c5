/*
 * Lists how often sync problems can be reported, from never up to weekly.
 */
namespace ClientAPI.Syncing.Enums
{
    public enum SyncProblemNotification
    {
        Never,
        Immediate,
        Daily,
        Weekly
    }
}
