/*
 * Sets or reads a location's sync-problem notification frequency for a token; both calls return a
 * success flag.
 */
namespace ClientAPI.Syncing
{
    using System;
    using Enums;

    public interface ISyncApi
    {
        bool SetLocationSubscribeSettings(string token, Guid locationID, SyncProblemNotification notificationType);

        bool GetLocationSubscribeSettings(string token, Guid locationID, out SyncProblemNotification notificationType);
    }
}
