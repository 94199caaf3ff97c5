/*
 * Builds a token-authenticated request that stores a location's sync problem notification choice,
 * sending the enum member's name, which the matching response parses back with Enum.Parse.
 */
using System;
using ClientAPI.Syncing.Enums;

namespace ClientAPI.Request
{
    public class SetLocationSubscribeSettings : StorageTokenRequest {

        public SetLocationSubscribeSettings(string pToken, Guid locationID, SyncProblemNotification notificationType) : base(pToken) {
            Params.Add("ID", locationID.ToString());
            Params.Add("SyncProblemNotification", notificationType.ToString());
        }
    }
}
